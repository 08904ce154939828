/*
 * Tests for the UI animation components, easing curves, animation lists and tab controls, each
 * driven frame by frame through EngineHost. Most tests call EngineHost.Reset first and then build
 * objects by hand. After a number of frames they check positions, alpha, scale or selection. The
 * existing comments assume each frame advances time by about 1/30 s, so the frame counts below
 * stand for fractions of a second. Callbacks are counted to check how many times they fire as well
 * as whether they fire.
 */
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.UIAnimation;

namespace Game.Tests
{
	public class UIAnimationTests
	{
		/// <summary>
		/// Advances the engine by whole frames, so a test's time is a frame count rather than real
		/// time.
		/// </summary>
		static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineHost.RunFrame();
			}
		}

		[Fact]
		public void AlphaAnimationReachesItsEndAfterItsDurationAndFiresFinish()
		{
			// Reset before building objects, so that time and objects left over from an earlier
			// test don't shift the frame arithmetic.
			EngineHost.Reset();
			var sprite = new GameObject("Sprite").AddComponent<UISprite>();
			int finished = 0;
			int completed = 0;
			UIAnimation animation = sprite.gameObject.AddComponent<UIAnimationAlpha>()
				.Setup(1f, 0f, 0f, 0.5f, Interpolators.EasingType.Linear)
				.SetOnFinish(() => finished++);
			animation.onComplete += () => completed++;

			animation.Play();
			// Linear from 1 to 0 over 0.5 s: 1 - 0.2/0.5 = 0.6.
			RunFrames(6);

			// 0.2 s of 0.5 s, on a straight line.
			Assert.Equal(0.6f, sprite.alpha, 3);
			Assert.True(animation.isPlaying);

			// Fifteen frames in all reach 0.5 s, so the animation ends exactly there, and finish
			// and complete are each raised once.
			RunFrames(9);

			Assert.Equal(0f, sprite.alpha);
			Assert.False(animation.isPlaying);
			Assert.Equal(1, finished);
			Assert.Equal(1, completed);
		}

		[Fact]
		public void MoveAnimationWaitsItsDelayThenMovesAlongItsCurve()
		{
			EngineHost.Reset();
			var go = new GameObject("Panel");
			go.transform.localPosition = new Vector3(0f, 0f, 5f);
			bool finished = false;
			UIAnimation animation = go.AddComponent<UIAnimationMoveAbsolute>()
				.Setup(new Vector2(0f, 0f), new Vector2(100f, 50f), 0.1f, 0.2f, Interpolators.EasingType.CircularOut)
				.ForcePlay(() => finished = true);

			// Two frames fall inside the 0.1 s delay, so nothing has moved yet.
			RunFrames(2);
			Assert.Equal(new Vector3(0f, 0f, 5f), go.transform.localPosition);

			// Half way through the 0.2 s after the 0.1 s delay, the circular curve is at 0.866.
			RunFrames(4);
			// CircularOut at t = 0.5 is sqrt(1 - 0.25) ≈ 0.866, giving 0.866 × 100. The Vector2
			// move leaves z at 5.
			Assert.Equal(86.6f, go.transform.localPosition.x, 1);
			Assert.Equal(5f, go.transform.localPosition.z);
			Assert.False(finished);

			RunFrames(3);
			Assert.Equal(new Vector3(100f, 50f, 5f), go.transform.localPosition);
			Assert.True(finished);
			Assert.False(animation.isPlaying);
		}

		[Fact]
		public void StopRaisesFinishButNotCompleteAndForcePlayReplacesTheFinishCallback()
		{
			EngineHost.Reset();
			var go = new GameObject("Icon");
			var calls = new List<string>();
			UIAnimation animation = go.AddComponent<UIAnimationScaleAbsolute>()
				.Setup(1f, 2f, 0f, 1f)
				.SetOnFinish(() => calls.Add("first"));
			animation.onComplete += () => calls.Add("complete");

			animation.Play();
			RunFrames(3);
			// ForcePlay on a running animation raises the old finish callback ("first") and
			// restarts from the start value.
			animation.ForcePlay(() => calls.Add("second"));
			RunFrames(3);
			// The second Stop raises nothing more.
			animation.Stop();
			animation.Stop();

			Assert.Equal(new[] { "first", "second" }, calls);
			// Three frames after the restart make 0.1 s of a 1 s scale from 1 to 2, which gives
			// 1.1.
			Assert.Equal(1.1f, go.transform.localScale.x, 3);
		}

		[Fact]
		public void EasingCurvesGiveTheirMidpoints()
		{
			Assert.Equal(0.5f, Ease(Interpolators.EasingType.Linear, 0.5f), 4);
			Assert.Equal(0.8660f, Ease(Interpolators.EasingType.CircularOut, 0.5f), 4);
			Assert.Equal(0.1340f, Ease(Interpolators.EasingType.CircularIn, 0.5f), 4);
			// ExponentialOut: 1 - 2^(-5) = 0.96875. BackIn dips below its start, so its midpoint
			// is negative.
			Assert.Equal(0.96875f, Ease(Interpolators.EasingType.ExponentialOut, 0.5f), 4);
			Assert.Equal(0.5f, Ease(Interpolators.EasingType.SinusoidalInOut, 0.5f), 4);
			Assert.Equal(-0.0877f, Ease(Interpolators.EasingType.BackIn, 0.5f), 4);
			Assert.Equal(0.5f, Ease(Interpolators.EasingType.BounceInOut, 0.5f), 4);
			// Every curve runs from b to b + c.
			Assert.Equal(10f, Interpolators.GetInterpolator(Interpolators.EasingType.BounceInOut)(0f, 10f, 5f, 2f), 4);
			Assert.Equal(15f, Interpolators.GetInterpolator(Interpolators.EasingType.BackIn)(2f, 10f, 5f, 2f), 4);
		}

		/// <summary>
		/// Maps t from 0 to 1 onto a curve from 0 to 1 lasting 1 s.
		/// </summary>
		static float Ease(Interpolators.EasingType type, float t)
		{
			return Interpolators.GetInterpolator(type)(t, 0f, 1f, 1f);
		}

		[Fact]
		public void LongestOfAListIsTheLastToEndAndLoopsDontCount()
		{
			EngineHost.Reset();
			var go = new GameObject("Intel");
			var list = new UIAnimationList(4);
			list.Add(go.AddComponent<UIAnimationScaleAbsolute>().Setup(1f, 3f, 0f, 0.8f).Play());
			UIAnimation move = go.AddComponent<UIAnimationMoveAbsolute>()
				.Setup(Vector2.zero, Vector2.one, 0.5f, 0.5f).SetDelayBeforeStart(0.2f).Play();
			list.Add(move);
			list.Add(go.AddComponent<UIAnimationAlpha>().Setup(1f, 0.5f, 0f, 3f).SetLoopParameters(true, true).Play());

			// The move's delays plus its 0.5 s run outlast the scale's 0.8 s. The looping alpha is
			// left out even though its duration is 3 s.
			Assert.Same(move, list.GetLongest());
			int finished = 0;
			list.GetLongest().onFinish = () => finished++;

			// Forty frames, about 1.3 s, are enough for the move to end.
			RunFrames(40);

			Assert.Equal(1, finished);
			// The looping one keeps the list playing until it is stopped.
			Assert.True(list.IsPlaying());
			list.StopAndClear();
			Assert.False(list.IsPlaying());
		}

		[Fact]
		public void TabControlSwitchesTheSelectedTabAndItsPage()
		{
			EngineHost.Reset();
			var root = new GameObject("Tabs");
			var control = root.AddComponent<TabControl>();
			var buttons = new List<TabButton>();
			var pages = new List<GameObject>();
			for (int i = 0; i < 3; i++)
			{
				var button = new GameObject("Tab" + i).AddComponent<TabButton>();
				button.transform.SetParent(root.transform, false);
				buttons.Add(button);
				pages.Add(new GameObject("Page" + i));
			}
			control.InitiallySelectedItem = buttons[1];
			var switcher = root.AddComponent<TabPageSwitcher>();
			switcher.tabPages.AddRange(pages);
			var selected = new List<TabButton>();
			control.OnSelected += selected.Add;

			// The initial selection is applied on the first frame, not when InitiallySelectedItem
			// is assigned.
			EngineHost.RunFrame();

			Assert.Same(buttons[1], control.SelectedItem);
			Assert.Equal(new[] { false, true, false }, pages.ConvertAll(p => p.activeSelf));

			buttons[2].gameObject.SendMessage("OnClick");

			Assert.Same(buttons[2], control.SelectedItem);
			Assert.True(buttons[2].IsSelected);
			Assert.False(buttons[1].IsSelected);
			Assert.Equal(new[] { false, false, true }, pages.ConvertAll(p => p.activeSelf));

			// While the control is disabled, clicks change nothing.
			control.IsEnabled = false;
			buttons[0].gameObject.SendMessage("OnClick");

			Assert.Same(buttons[2], control.SelectedItem);
			// OnSelected fired for the initial selection and for the click, but not for the click
			// made while the control was disabled.
			Assert.Equal(new[] { buttons[1], buttons[2] }, selected);
		}
	}
}
