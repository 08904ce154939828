using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// Timers of the client alone, kept nowhere else (the reset of the clan contribution limit, the
	/// unlock of a chapter): MessageLocalWatchdogItemExpired tells the game when one ends, server time.
	/// </summary>
	public class LocalWatchdog : Service
	{
		private readonly Dictionary<string, DateTime> _items = new Dictionary<string, DateTime>();

		/// <summary>
		/// Watches id until expirationTimeUtc; an id watched already gets the new time.
		/// </summary>
		public void AddWatchdogItem(string id, DateTime expirationTimeUtc)
		{
			_items[id] = expirationTimeUtc;
		}

		/// <summary>
		/// Stops watching id, without the message.
		/// </summary>
		public void Kill(string id)
		{
			_items.Remove(id);
		}

		public bool Contains(string id)
		{
			return id != null && _items.ContainsKey(id);
		}

		public override void Update()
		{
			base.Update();
			if (_items.Count == 0)
			{
				return;
			}

			DateTime now = Env.serverTime.UtcNow;
			List<string> expired = new List<string>();
			foreach (KeyValuePair<string, DateTime> item in _items)
			{
				if (item.Value <= now)
				{
					expired.Add(item.Key);
				}
			}
			foreach (string id in expired)
			{
				_items.Remove(id);
				GameMessenger.Get<MessageLocalWatchdogItemExpired>().Send(id);
			}
		}
	}
}
