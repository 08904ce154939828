/*
 * Exercises GameMessenger's typed messages: Get returns one shared instance per message type,
 * Subscribe and Unsubscribe decide who receives Send, and UnsubscribeFromAll removes a subscriber
 * from every message. The Subscriber helper records each delivery in received, so the tests can
 * compare the order and count of calls.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Game.Tests
{
	public class MessagesTests
	{
		/// <summary>
		/// Implements both subscriber interfaces, so one object can sit on two messages at once;
		/// onGameplayLoaded lets a test act from inside a send.
		/// </summary>
		class Subscriber : GameplayLoadedMessage.ISubscriber, LevelLoadedMessage.ISubscriber
		{
			public readonly List<string> received = new List<string>();
			public Action onGameplayLoaded;

			public void OnGameplayLoaded()
			{
				received.Add("gameplay");
				if (onGameplayLoaded != null)
					onGameplayLoaded();
			}

			public void OnLevelLoaded()
			{
				received.Add("level");
			}
		}

		[Fact]
		public void MessageReachesOnlyItsSubscribersUntilTheyUnsubscribe()
		{
			var gameplay = GameMessenger.Get<GameplayLoadedMessage>();
			var level = GameMessenger.Get<LevelLoadedMessage>();
			Assert.Same(gameplay, GameMessenger.Get<GameplayLoadedMessage>());

			var a = new Subscriber();
			var b = new Subscriber();
			gameplay.Subscribe(a);
			// A second Subscribe of the same object still gives one delivery per send, as the next
			// assert shows.
			gameplay.Subscribe(a);
			level.Subscribe(a);
			level.Subscribe(b);

			gameplay.Send();
			Assert.Equal(new[] { "gameplay" }, a.received);
			Assert.Empty(b.received);

			gameplay.Unsubscribe(a);
			gameplay.Send();
			level.Send();
			Assert.Equal(new[] { "gameplay", "level" }, a.received);
			Assert.Equal(new[] { "level" }, b.received);

			GameMessenger.UnsubscribeFromAll(a);
			GameMessenger.UnsubscribeFromAll(b);
			level.Send();
			gameplay.Send();
			Assert.Equal(new[] { "gameplay", "level" }, a.received);
			Assert.Equal(new[] { "level" }, b.received);
		}

		[Fact]
		public void SubscribersChangingDuringASendDoNotBreakIt()
		{
			var message = GameMessenger.Get<GameplayLoadedMessage>();
			var first = new Subscriber();
			var removed = new Subscriber();
			var added = new Subscriber();
			// Runs during the first send: it removes itself and the second subscriber, and adds a
			// third.
			first.onGameplayLoaded = () =>
			{
				message.Unsubscribe(first);
				message.Unsubscribe(removed);
				message.Subscribe(added);
			};
			message.Subscribe(first);
			message.Subscribe(removed);

			// removed gets nothing even though it was subscribed when the send began, and added
			// waits until the next send.
			message.Send();
			Assert.Single(first.received);
			Assert.Empty(removed.received);
			Assert.Empty(added.received);

			message.Send();
			Assert.Single(first.received);
			Assert.Single(added.received);

			// added is the only subscriber left, and the message instance is shared, so it is
			// cleared before the test ends.
			GameMessenger.UnsubscribeFromAll(added);
		}
	}
}
