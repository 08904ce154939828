using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One step of a tutorial. The owner calls SetHUDProvider and Prepare, then Start (the main
	/// tutorial only after the step has been saved), Update every frame until Completed or
	/// NeedToSkipToTheNextChapter, then Finish and Cleanup. A step made without a Type is Interim:
	/// it is never saved, so a restarted game continues from the last saved step before it.
	/// </summary>
	public abstract class TutorialStep
	{
		private readonly TutorialData.Step _type;
		private ITutorialHUDProvider _hudProvider;
		private ITutorialLocalizer _localizer;

		private bool _started;
		private bool _completed;
		private bool _skipToTheNextChapter;

		protected TutorialStep()
			: this(TutorialData.Step.Interim)
		{
		}

		protected TutorialStep(TutorialData.Step type)
		{
			_type = type;
		}

		public TutorialData.Step Type { get { return _type; } }

		/// <summary>
		/// The HUD of the screen or level shown now; null while none has started.
		/// </summary>
		protected TutorialHUD hud { get { return _hudProvider != null ? _hudProvider.hud : null; } }

		public void SetHUDProvider(ITutorialHUDProvider hudProvider)
		{
			_hudProvider = hudProvider;
		}

		/// <summary>
		/// Keeps the localizer of the tutorial for the texts that ShowMessage shows.
		/// </summary>
		public void Localize(ITutorialLocalizer localizer)
		{
			_localizer = localizer;
		}

		public void Prepare()
		{
			_started = false;
			_completed = false;
			_skipToTheNextChapter = false;
			OnPrepare();
		}

		public void Start()
		{
			_started = true;
			OnStart();
		}

		/// <summary>
		/// Does nothing before Start: the main tutorial updates a step while its save is still
		/// being flushed.
		/// </summary>
		public void Update()
		{
			if (_started && !_completed)
				_completed = IsComplete();
		}

		public bool Completed()
		{
			return _completed;
		}

		public bool NeedToSkipToTheNextChapter()
		{
			return _started && !_completed && _skipToTheNextChapter;
		}

		public void Finish()
		{
			OnFinish();
		}

		public void Cleanup()
		{
			OnCleanup();
			_started = false;
		}

		protected virtual void OnPrepare()
		{
		}

		protected abstract void OnStart();

		protected abstract void OnFinish();

		protected abstract void OnCleanup();

		protected abstract bool IsComplete();

		/// <summary>
		/// Asks the owner to leave this step and the Interim steps after it, and to go on with the
		/// next saved step. The main tutorial calls only Finish then, not Cleanup.
		/// </summary>
		protected void SkipToTheNextChapter()
		{
			_skipToTheNextChapter = true;
		}

		/// <summary>
		/// Through the tutorial's localizer once the owner has handed it over, else the strings
		/// table.
		/// </summary>
		protected string LocalizedText(string id)
		{
			return _localizer != null ? _localizer.Localize(id) : Strings.GetString(id);
		}

		/// <summary>
		/// Shows the elements of the type and turns their colliders on again after
		/// TutorialColliders.Disable.
		/// </summary>
		protected void ShowAndUnlock(TutorialElements.ItemType itemType)
		{
			if (hud == null || hud.Elements == null)
				return;

			hud.Elements.SetVisible(itemType, true);
			hud.Elements.Unlock(itemType);
		}

		#region Hints

		protected void ShowMessage(string messageId)
		{
			if (hud != null && hud.Message != null)
				hud.Message.Show(LocalizedText(messageId));
		}

		protected void HideMessage()
		{
			if (hud != null && hud.Message != null && hud.Message.gameObject.activeSelf)
				hud.Message.Hide();
		}

		/// <summary>
		/// Shows and unlocks the first element of the type, makes it blink and points the arrow at
		/// it. Returns the blinking widget, or null when the HUD has no such element.
		/// </summary>
		protected UIWidget PointAt(TutorialElements.ItemType itemType, UIWidget.Pivot pivot)
		{
			if (hud == null || hud.Elements == null)
				return null;

			ShowAndUnlock(itemType);
			TutorialElement element = hud.Elements.GetFirst(itemType);
			if (element == null)
				return null;

			UIWidget widget = element.Sprite;
			if (widget == null)
				widget = element.GetComponent<UIWidget>();
			PointAt(widget, pivot);
			return widget;
		}

		/// <summary>
		/// Turns the colliders under the button on again after TutorialColliders.Disable and points
		/// at its first widget, which it returns.
		/// </summary>
		protected UIWidget UnlockAndPointAt(GameObject button, UIWidget.Pivot pivot)
		{
			foreach (Collider collider in button.GetComponentsInChildren<Collider>(true))
				collider.enabled = true;

			UIWidget widget = button.GetComponentInChildren<UIWidget>();
			PointAt(widget, pivot);
			return widget;
		}

		protected void PointAt(UIWidget widget, UIWidget.Pivot pivot)
		{
			if (widget == null)
				return;

			UIAnimationPresets.StartTutorialBlinking(widget);
			if (TutorialArrow.Instance != null)
				TutorialArrow.Instance.PointAt(widget, pivot);
		}

		/// <summary>
		/// Stops the blinking of the widget (if any) and hides the arrow.
		/// </summary>
		protected void StopPointing(UIWidget widget)
		{
			if (widget != null)
				UIAnimationPresets.StopTutorialBlinking(widget);
			if (TutorialArrow.Instance != null)
				TutorialArrow.Instance.Hide();
		}

		#endregion
	}
}
