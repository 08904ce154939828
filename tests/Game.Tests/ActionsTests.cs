/*
 * Tests the game's actions (sequences, one-frame waits, triggers, signals, first-of groups, and
 * retried or chained successable actions) by starting them and pumping EngineHost.RunFrame.
 * RunUntilOver is the shared driver: it runs frames while an action is Started and fails the test
 * if it is still Started after maxFrames. FlakyAction gives a controllable failure or success one
 * frame after each start. The retry and successable-sequence tests count its tries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ActionsTests
	{
		// Runs frames until the action is over; fails the test if that takes too long.
		static void RunUntilOver(GameAction action, int maxFrames = 100)
		{
			// Finished and Terminated both count as over, so the callers assert which of the two
			// was reached.
			for (int i = 0; i < maxFrames && action.actionState == ActionState.Started; i++)
			{
				EngineHost.RunFrame();
			}
			Assert.NotEqual(ActionState.Started, action.actionState);
		}

		[Fact]
		public void SequenceRunsItsActionsInOrderOverFramesAndFinishesOnce()
		{
			EngineHost.Reset();
			var log = new List<string>();
			bool gate = false;
			var sequence = new ActionSequence(new GameAction[]
			{
				new ActionCall(() => log.Add("a")),
				new ActionWait1Frame(),
				new ActionCall(() => log.Add("b")),
				new ActionTrigger(() => gate),
				new ActionCall(() => log.Add("c"))
			});
			int finished = 0;
			sequence.OnFinish += a => finished++;

			// Start runs the first ActionCall at once, before any frame. ActionWait1Frame then
			// holds back the rest until a frame has run.
			sequence.Start();
			Assert.Equal(new[] { "a" }, log);

			for (int i = 0; i < 5; i++)
			{
				EngineHost.RunFrame();
			}
			// The trigger holds the sequence until its predicate holds.
			Assert.Equal(new[] { "a", "b" }, log);
			Assert.Equal(ActionState.Started, sequence.actionState);

			gate = true;
			RunUntilOver(sequence);
			Assert.Equal(new[] { "a", "b", "c" }, log);
			Assert.Equal(ActionState.Finished, sequence.actionState);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void TerminatedSequenceStartsNoFurtherAction()
		{
			EngineHost.Reset();
			var log = new List<string>();
			var signal = new ActionSignal();
			// Terminate comes before the signal fires. The sequence ends Terminated and raises
			// Complete once, and the signal fired afterwards doesn't start the ActionCall behind
			// it.
			var sequence = new ActionSequence(signal, new ActionCall(() => log.Add("after")));
			int completed = 0;
			sequence.Complete += a => completed++;

			sequence.Start();
			sequence.Terminate();
			signal.FireSignal();
			EngineHost.RunFrame();

			Assert.Empty(log);
			Assert.Equal(ActionState.Terminated, sequence.actionState);
			Assert.Equal(1, completed);
		}

		[Fact]
		public void ActionAnyFinishesWithTheFirstChildAndTerminatesTheOthers()
		{
			EngineHost.Reset();
			bool first = false;
			var slow = new ActionTrigger(() => false);
			var quick = new ActionTrigger(() => first);
			// Both triggers run. Once quick's predicate holds, quick finishes and the group
			// finishes with it. slow, whose predicate never holds, is terminated.
			var any = new ActionAny(slow, quick);

			any.Start();
			EngineHost.RunFrame();
			Assert.Equal(ActionState.Started, any.actionState);

			first = true;
			RunUntilOver(any);
			Assert.Equal(ActionState.Finished, any.actionState);
			Assert.Equal(ActionState.Finished, quick.actionState);
			Assert.Equal(ActionState.Terminated, slow.actionState);
		}

		[Fact]
		public void ActionWaitFirstFinishesOnTheFirstSignal()
		{
			EngineHost.Reset();
			var a = new ActionSignal();
			var b = new ActionSignal();
			// The hundred-second realtime delay is a child that either signal beats. b's signal
			// finishes the wait and terminates a, so a's later FireSignal leaves OnFinish counted
			// once.
			var wait = new ActionWaitFirst(a, b, new ActionDelayRealtimeSec(100f));
			int finished = 0;
			wait.OnFinish += x => finished++;

			wait.Start();
			EngineHost.RunFrame();
			b.FireSignal();
			// A later signal of another child finishes nothing more.
			a.FireSignal();

			Assert.Equal(ActionState.Finished, wait.actionState);
			Assert.Equal(ActionState.Terminated, a.actionState);
			Assert.Equal(1, finished);
		}

		// Fails (or succeeds from the given try on) one frame after each start.
		class FlakyAction : SuccessableAction
		{
			public int tries;
			readonly int _succeedOnTry;

			/// <summary>
			/// Tries are numbered from 1, so succeedOnTry 0 never matches and every try fails.
			/// </summary>
			public FlakyAction(int succeedOnTry)
			{
				_succeedOnTry = succeedOnTry;
			}

			public override void Start()
			{
				base.Start();
				tries++;
				// thisTry keeps the number of this start, so each wait's callback compares its own
				// try rather than the counter as it stands when the frame has passed.
				int thisTry = tries;
				var wait = new ActionWait1Frame();
				wait.OnFinish += w =>
				{
					if (thisTry == _succeedOnTry)
						Success();
					else
						Fail();
				};
				wait.Start();
			}
		}

		[Fact]
		public void RetryingActionRetriesThenFails()
		{
			EngineHost.Reset();
			var flaky = new FlakyAction(succeedOnTry: 0);
			// The retry restarts the same FlakyAction instance after each failure, up to 2 times,
			// so flaky.tries counts every start. failed is raised once, after the last try.
			var retry = new RetrySuccessableAction<FlakyAction>(2, flaky);
			int failed = 0, succeeded = 0;
			retry.failed += a => failed++;
			retry.succeeded += a => succeeded++;

			retry.Start();
			RunUntilOver(retry);

			// Two retries: three tries in all.
			Assert.Equal(3, flaky.tries);
			Assert.False(retry.success);
			Assert.Equal(1, failed);
			Assert.Equal(0, succeeded);
		}

		[Fact]
		public void RetryingActionSucceedsWhenATrySucceeds()
		{
			EngineHost.Reset();
			var flaky = new FlakyAction(succeedOnTry: 2);
			// Try 1 fails and the retry restarts flaky. Try 2 succeeds, leaving 2 tries of the 5
			// retries allowed and the retry Finished.
			var retry = new RetrySuccessableAction<FlakyAction>(5, flaky);

			retry.Start();
			RunUntilOver(retry);

			Assert.Equal(2, flaky.tries);
			Assert.True(retry.success);
			Assert.Equal(ActionState.Finished, retry.actionState);
		}

		[Fact]
		public void SuccessableSequenceStopsAtTheFirstFailingStep()
		{
			EngineHost.Reset();
			var log = new List<string>();
			var failing = new FlakyAction(succeedOnTry: 0);
			var sequence = new SuccessableActionSequence();
			// WaitSuccessableAction wraps a plain ActionCall as a successable step. The failing
			// step ends the sequence before the third step runs, so "never" is not logged.
			sequence.Add(new WaitSuccessableAction(new ActionCall(() => log.Add("first"))));
			sequence.Add(failing);
			sequence.Add(new WaitSuccessableAction(new ActionCall(() => log.Add("never"))));
			// ToSuccessableAction gives one action standing for the whole sequence. Starting it
			// starts the sequence, which RunUntilOver then watches. Its failed event carries the
			// error asserted below.
			SuccessableAction asOne = sequence.ToSuccessableAction();
			string error = null;
			asOne.failed += a => error = a.error;

			asOne.Start();
			RunUntilOver(sequence);

			Assert.Equal(new[] { "first" }, log);
			Assert.False(sequence.success);
			Assert.Same(failing, sequence.failedAction);
			Assert.False(asOne.success);
			Assert.StartsWith("Failed on action", error);
		}
	}
}
