using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The game's message bus: one instance of each Message type, made on first use.
	/// </summary>
	public static class GameMessenger
	{
		private static readonly Dictionary<Type, Message> _messages = new Dictionary<Type, Message>();

		public static T Get<T>() where T : Message, new()
		{
			lock (_messages)
			{
				Message message;
				if (!_messages.TryGetValue(typeof(T), out message))
				{
					message = new T();
					_messages.Add(typeof(T), message);
				}

				return (T)message;
			}
		}

		/// <summary>Removes the subscriber from every message that exists so far.</summary>
		public static void UnsubscribeFromAll(Message.ISubscriber subscriber)
		{
			Message[] messages;
			lock (_messages)
			{
				messages = new Message[_messages.Count];
				_messages.Values.CopyTo(messages, 0);
			}

			foreach (Message message in messages)
				message.Unsubscribe(subscriber);
		}
	}
}
