/*
 * Points at one HUD button, hooks that button's NGUI click when the action begins so a tap
 * completes the step, and unhooks it on cleanup.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Completes when the player taps the HUD button the step points at.
	/// </summary>
	public abstract class TutorialStep_TapElement : TutorialStep_InMission
	{
		private readonly TutorialElements.ItemType _button;
		/// <summary>
		/// The object whose click was hooked, kept so cleanup removes the same listener.
		/// </summary>
		private GameObject _tappedObject;

		protected TutorialStep_TapElement(string messageId, TutorialElements.ItemType button, UIWidget.Pivot arrowPivot)
			: base(messageId, button, arrowPivot)
		{
			_button = button;
		}

		protected override void SubscribeToAction()
		{
			// Without a HUD, an element list or an element of this type nothing is hooked, so no
			// tap can complete the step.
			TutorialElement element = hud != null && hud.Elements != null ? hud.Elements.GetFirst(_button) : null;
			if (element == null)
				return;

			_tappedObject = element.gameObject;
			UIEventListener.Get(_tappedObject).onClick += OnTapped;
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();

			if (_tappedObject != null)
			{
				UIEventListener.Get(_tappedObject).onClick -= OnTapped;
				_tappedObject = null;
			}
		}

		private void OnTapped(GameObject tapped)
		{
			Done();
		}
	}
}
