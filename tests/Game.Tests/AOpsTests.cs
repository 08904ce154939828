using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.StateMachine;

namespace Game.Tests
{
	public class AOpsTests
	{
		/// <summary>
		/// Yields null once per frame, so with frames = 2 the routine ends on its third step. A
		/// given failure is thrown after the waiting and in place of logging, so a failing routine
		/// adds nothing to log.
		/// </summary>
		static IEnumerator Frames(List<string> log, string name, int frames, Exception failWith = null)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
			if (failWith != null)
			{
				throw failWith;
			}
			log.Add(name);
		}

		/// <summary>
		/// The loop stops as soon as the operation is finished. The assert then fails the test if
		/// maxFrames frames passed without that, instead of looping forever.
		/// </summary>
		static void RunUntilFinished(IOperation op, int maxFrames = 100)
		{
			for (int i = 0; i < maxFrames && !op.isFinished; i++)
			{
				EngineHost.RunFrame();
			}
			Assert.True(op.isFinished);
		}

		[Fact]
		public void ChainRunsOperationsInOrderOnTheFrameLoopAndGivesItsResult()
		{
			EngineHost.Reset();
			var starter = new CoroutineStarter();
			var log = new List<string>();
			var done = new List<string>();

			// Do runs its callback only when the first routine succeeds. Chain starts the second
			// routine after the first finishes. WithResult combines the two results into
			// log.Count, which is 2 once both routines have logged.
			IFunc<int> func = UnityOperations.FromRoutine(Frames(log, "first", 2), starter)
				.Do(_ => done.Add("do"))
				.Chain(_ => UnityOperations.FromRoutine(Frames(log, "second", 3), starter))
				.WithResult((first, second) => log.Count);
			func.Finally(f => done.Add("finally"));

			// One frame is too few, because the first routine still has a frame to wait. So
			// nothing is logged yet and the chain is unfinished.
			EngineHost.RunFrame();
			Assert.False(func.isFinished);
			Assert.Empty(log);

			RunUntilFinished(func);
			Assert.Equal(new[] { "first", "second" }, log);
			Assert.Equal(new[] { "do", "finally" }, done);
			Assert.Null(func.exception);
			Assert.Equal(2, func.result);
		}

		[Fact]
		public void ChainFailurePropagatesToItsCatchingHandler()
		{
			EngineHost.Reset();
			var starter = new CoroutineStarter();
			var log = new List<string>();
			var failure = new EndOfStreamException("table cut short");
			Exception caught = null;
			bool otherHandlerRan = false, doRan = false, thirdMade = false;

			// The second routine throws after one frame, and the chain fails there. The Do
			// callback and the factory of the third operation never run, and chain.exception is
			// the very object thrown.
			IOperation chain = UnityOperations.FromRoutine(Frames(log, "first", 1), starter)
				.Chain(_ => UnityOperations.FromRoutine(Frames(log, "second", 1, failure), starter))
				.Do(_ => doRan = true)
				.Chain(_ => { thirdMade = true; return Operation.FromAction(() => log.Add("third")); });
			// Handlers are matched by exception type. EndOfStreamException is an IOException but
			// not an ArgumentException, so only the second handler runs. The exception it returns
			// becomes caughtOp's failure.
			IOperation caughtOp = Catching.Catch(chain)
				.On<ArgumentException>(ex => { otherHandlerRan = true; return ex; })
				.On<IOException>(ex => { caught = ex; return new OperationCanceledException("wrapped", ex); })
				.Done();

			RunUntilFinished(caughtOp);
			Assert.Equal(new[] { "first" }, log);
			Assert.Same(failure, chain.exception);
			Assert.Same(failure, caught);
			Assert.False(otherHandlerRan);
			Assert.False(doRan);
			Assert.False(thirdMade);
			Assert.IsType<OperationCanceledException>(caughtOp.exception);
		}

		[Fact]
		public void HandlerReturningNullTurnsTheFailureIntoSuccess()
		{
			EngineHost.Reset();
			// FromAction runs and fails at once, with no frame run, so both func and recovered are
			// already finished when asserted. Because func failed, its result stays null and the
			// "never" selector's value is never stored.
			IOperation failed = Operation.FromAction(() => { throw new InvalidOperationException("no"); });
			IFunc<string> func = failed.ToFunc(_ => "never");

			// A handler that returns null rather than an exception makes the caught operation
			// succeed. The wrapped func keeps its own failure.
			IOperation recovered = Catching.Catch(func).On<Exception>(ex => null).Done();

			Assert.True(func.isFinished);
			Assert.IsType<InvalidOperationException>(func.exception);
			Assert.Null(func.result);
			Assert.True(recovered.isFinished);
			Assert.Null(recovered.exception);
		}

		[Fact]
		public void CancelledRoutineStopsAndFailsWithCancellation()
		{
			EngineHost.Reset();
			var log = new List<string>();
			IOperation op = UnityOperations.FromRoutine(Frames(log, "routine", 3), new CoroutineStarter());
			int finished = 0;
			op.finished += () => finished++;

			// Cancelling before any frame stops the routine before it can log. The second Cancel
			// comes after the routine has finished: finished is not raised again and the exception
			// stays a cancellation.
			op.Cancel();
			for (int i = 0; i < 5; i++)
			{
				EngineHost.RunFrame();
			}
			op.Cancel();

			Assert.Empty(log);
			Assert.IsType<OperationCanceledException>(op.exception);
			Assert.Equal(1, finished);
			// A handler added afterwards runs at once.
			op.finished += () => finished++;
			Assert.Equal(2, finished);
		}

		[Fact]
		public void WaitForSecondsFinishesAfterItsFrameTimeAndIsCancelledWithItsOwner()
		{
			EngineHost.Reset();
			// With a null owner nothing can cancel this wait. The range allows a frame more or
			// less around the 30 frames that one second takes.
			var wait = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(1f, null);
			int frames = 0;
			while (!wait.isFinished && frames < 100)
			{
				EngineHost.RunFrame();
				frames++;
			}
			// One second at 30 frames a second.
			Assert.InRange(frames, 28, 31);
			Assert.Null(wait.exception);

			var owner = new GameObject("owner");
			var ownedWait = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(5f, owner);
			EngineHost.RunFrame();
			// Destroying the owner while its five-second wait is still running cancels the wait
			// within the next frame.
			UnityEngine.Object.Destroy(owner);
			EngineHost.RunFrame();
			Assert.True(ownedWait.isFinished);
			Assert.IsType<OperationCanceledException>(ownedWait.exception);
		}

		class EventA { }
		class EventB { }

		/// <summary>
		/// Logs the state's name with + on Activate, - on Deactivate and :EventType on each event,
		/// so the expected log spells out the order of the calls.
		/// </summary>
		class RecordingState : IStateImplementation
		{
			readonly string _name;
			readonly List<string> _log;

			public RecordingState(string name, List<string> log)
			{
				_name = name;
				_log = log;
			}

			public void Activate() { _log.Add(_name + "+"); }
			public void Deactivate() { _log.Add(_name + "-"); }
			public void OnEvent(object e) { _log.Add(_name + ":" + e.GetType().Name); }
		}

		[Fact]
		public void StateMachineFollowsTheTransitionOfAnEvent()
		{
			var log = new List<string>();
			var machine = new GenericStateMachine();
			IStateHandle idle = machine.CreateHandle(new RecordingState("idle", log));
			IStateHandle alert = machine.CreateHandle(new RecordingState("alert", log));
			// The machine starts in idle. EventA moves it from idle to alert. In alert, EventB's
			// transition picks its target with a selector that returns null.
			machine.Init(idle, new ITransition[]
			{
				new Transition<EventA>(idle, alert),
				new Transition<EventB>(alert, e => null)
			});
			IStateMachine asInterface = machine;

			asInterface.Start();
			asInterface.TriggerEvent(new EventB());
			asInterface.TriggerEvent(new EventA());
			asInterface.TriggerEvent(new EventB());
			asInterface.Stop();

			// In idle, EventB has no transition, so idle only receives it. EventA reaches idle
			// before idle is deactivated and alert activated. The null target from EventB leaves
			// alert active until Stop deactivates it.
			Assert.Equal(new[] { "idle+", "idle:EventB", "idle:EventA", "idle-", "alert+", "alert:EventB", "alert-" }, log);
			Assert.Equal("<null>", machine.DebugInfo);
		}
	}
}
