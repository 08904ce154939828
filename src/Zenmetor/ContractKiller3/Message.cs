using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One kind of message on the GameMessenger bus. Each subclass is a single instance (see
	/// GameMessenger.Get) that keeps its own subscribers; its Send calls SendAll with the
	/// handler of its nested ISubscriber.
	/// </summary>
	public abstract class Message
	{
		public interface ISubscriber
		{
		}

		private readonly List<ISubscriber> _subscribers = new List<ISubscriber>();

		/// <summary>A subscriber that is already subscribed is not added twice.</summary>
		public void Subscribe(ISubscriber subscriber)
		{
			if (subscriber == null)
				throw new ArgumentNullException("subscriber");

			lock (_subscribers)
			{
				if (!_subscribers.Contains(subscriber))
					_subscribers.Add(subscriber);
			}
		}

		public void Unsubscribe(ISubscriber subscriber)
		{
			lock (_subscribers)
			{
				_subscribers.Remove(subscriber);
			}
		}

		/// <summary>
		/// Calls send for every subscriber, in the order they subscribed. Subscribers may subscribe
		/// and unsubscribe while it runs: one that unsubscribes is not called afterwards, and one
		/// that subscribes gets only the next message.
		/// </summary>
		protected void SendAll(Action<ISubscriber> send)
		{
			ISubscriber[] subscribers;
			lock (_subscribers)
			{
				subscribers = _subscribers.ToArray();
			}

			foreach (ISubscriber subscriber in subscribers)
			{
				bool stillSubscribed;
				lock (_subscribers)
				{
					stillSubscribed = _subscribers.Contains(subscriber);
				}

				if (stillSubscribed)
					send(subscriber);
			}
		}
	}
}
