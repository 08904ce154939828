using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// Watches the timed items of the game state (GameState.WatchdogItems: upgrades on a timer, offers,
	/// VIP events...) and ends each at its expiration time, server time: the rules finish it, it leaves
	/// the game state and MessageWatchdogItemExpired tells the game.
	/// </summary>
	public class Watchdog : Service
	{
		private readonly List<WatchdogItem> _items = new List<WatchdogItem>();
		private GameState _watchedState;

		/// <summary>
		/// Starts watching an item the rules have just added; one already due at now ends with the next
		/// update.
		/// </summary>
		public void AddWatcher(WatchdogItem item, DateTime now)
		{
			Synchronize();
			if (item != null && !_items.Contains(item))
			{
				_items.Add(item);
			}
		}

		/// <summary>
		/// The item watched under this id, or null.
		/// </summary>
		public WatchdogItem GetItem(string id)
		{
			Synchronize();
			return _items.Find(item => item.Id == id);
		}

		/// <summary>
		/// Seconds left before the item ends; 0 for an item not watched.
		/// </summary>
		public float GetSecondsToEndWatchdog(string id)
		{
			WatchdogItem item = GetItem(id);
			if (item == null)
			{
				return 0f;
			}
			return (float)Math.Max(0.0, (item.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
		}

		public override void Update()
		{
			base.Update();
			Synchronize();
			if (_items.Count == 0)
			{
				return;
			}

			DateTime now = Env.serverTime.UtcNow;
			List<WatchdogItem> expired = _items.FindAll(item => item.ExpirationTime <= now);
			foreach (WatchdogItem item in expired)
			{
				Expire(item);
			}
		}

		/// <summary>
		/// Follows the game state: all its items when a state is assigned, and none of those the rules
		/// removed themselves.
		/// </summary>
		private void Synchronize()
		{
			GameState state = Env.play == null || Env.play.rules == null ? null : Env.play.rules.gameState;
			if (state != _watchedState)
			{
				_watchedState = state;
				_items.Clear();
				if (state != null)
				{
					_items.AddRange(state.WatchdogItems);
				}
			}
			else if (state != null)
			{
				_items.RemoveAll(item => !state.WatchdogItems.Contains(item));
			}
		}

		private void Expire(WatchdogItem item)
		{
			_items.Remove(item);
			// The rules apply what the item waited for (an upgrade) before it leaves the state, so the
			// message's subscribers see both done.
			Env.play.FinishWatchdogForItem(item);
			Env.play.rules.RemoveWatchdogItems(item.Id);
			GameMessenger.Get<MessageWatchdogItemExpired>().Send(item.Id);
		}
	}
}
