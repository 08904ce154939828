using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The frame-loop rules of the engine stand-in that the game's scripts are written against.
	/// </summary>
	public class EngineLoopTests
	{
		static readonly List<string> Log = new List<string>();

		class Ticker : MonoBehaviour
		{
			private void Update() { Log.Add("update" + Time.frameCount); }
			private void LateUpdate() { Log.Add("late" + Time.frameCount); }
			private void OnDestroy() { Log.Add("destroyed"); }

			public IEnumerator Outer()
			{
				Log.Add("outer" + Time.frameCount);
				yield return Inner();
				Log.Add("after-inner" + Time.frameCount);
				yield return new WaitForEndOfFrame();
				Log.Add("end-of-frame" + Time.frameCount);
			}

			IEnumerator Inner()
			{
				yield return new WaitForSeconds(0.05f);
				Log.Add("inner-done" + Time.frameCount);
			}
		}

		class RoutineStart : MonoBehaviour
		{
			private IEnumerator Start()
			{
				Log.Add("start" + Time.frameCount);
				yield return null;
				Log.Add("start-resumed" + Time.frameCount);
			}
		}

		[Fact]
		public void NestedRoutineResumesItsCallerInTheSameFrameAndEndOfFrameComesAfterLateUpdate()
		{
			EngineHost.Reset();
			Log.Clear();
			Ticker ticker = new GameObject("ticker").AddComponent<Ticker>();

			ticker.StartCoroutine(ticker.Outer());
			for (int i = 0; i < 3; i++) EngineHost.RunFrame();

			// 0.05 s at 1/30 s per frame is due in frame 2, after that frame's Update
			Assert.Equal(new[]
			{
				"outer0", "update0", "late0", "update1", "late1",
				"update2", "inner-done2", "after-inner2", "late2", "end-of-frame2"
			}, Log);
			EngineHost.Reset();
		}

		[Fact]
		public void DestroyedObjectEqualsNullOnlyAtTheEndOfTheFrameAndItsRoutinesStop()
		{
			EngineHost.Reset();
			Log.Clear();
			GameObject go = new GameObject("doomed");
			Ticker ticker = go.AddComponent<Ticker>();
			EngineHost.RunFrame();
			ticker.StartCoroutine(ticker.Outer());
			Log.Clear();

			Object.Destroy(go);
			Assert.True(go != null);
			EngineHost.RunFrame();

			Assert.True(go == null);
			Assert.True(ticker == null);
			Assert.Equal(new[] { "update1", "late1", "destroyed" }, Log);
			EngineHost.RunFrame();
			EngineHost.RunFrame();
			Assert.Equal(3, Log.Count);
			EngineHost.Reset();
		}

		[Fact]
		public void StartWrittenAsRoutineRunsBeforeTheFirstUpdateAndContinuesOnLaterFrames()
		{
			EngineHost.Reset();
			Log.Clear();
			new GameObject("screen").AddComponent<RoutineStart>();
			Assert.Empty(Log);

			EngineHost.RunFrame();
			EngineHost.RunFrame();

			Assert.Equal(new[] { "start0", "start-resumed1" }, Log);
			EngineHost.Reset();
		}
	}
}
