/*
 * Points at the zoom button with the fire-rocket message, listens for missile flight starts once
 * the step's action begins, and completes on the first one reported.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 005: completes when the player has fired the rocket.
	/// </summary>
	public class TutorialStep_Mission_005_FireRocket : TutorialStep_InMission
		, MessageMissileStartedFlight.ISubscriber
	{
		public TutorialStep_Mission_005_FireRocket()
			: base("LID_TUT_FIRE_ROCKET", TutorialElements.ItemType.ZoomButton, UIWidget.Pivot.TopLeft)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageMissileStartedFlight>().Subscribe(this);
		}

		/// <summary>
		/// Neither the missile nor its flight ray is checked, so any missile starting flight
		/// completes the step.
		/// </summary>
		public void OnMissileStartedFlight(ThrowableObject missile, Ray flight)
		{
			Done();
		}
	}
}
