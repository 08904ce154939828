/*
 * A campaign-screen step that finishes when a MessageMissionStarted reports one specific mission;
 * the subclass binds it to Wait_For_Mission_005 and that mission's reference parameter.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Wait_For_Mission : TutorialStep_CampaignScreen
		, Message.ISubscriber
		, MessageMissionStarted.ISubscriber
	{
		private readonly string _requiredMissionId;
		private bool _requiredMissionLoaded;

		public TutorialStep_Wait_For_Mission(TutorialData.Step tutorialStep, string missionId)
			: base(tutorialStep)
		{
			// Resolved once at construction, so Env.play.reference must be ready when
			// TutorialStepsList builds its steps.
			_requiredMissionId = RefUtils.GetString(Env.play.reference, missionId);
		}

		protected override void OnStart()
		{
			base.OnStart();

			_requiredMissionLoaded = false;

			GameMessenger.Get<MessageMissionStarted>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			base.OnFinish();
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();

			GameMessenger.Get<MessageMissionStarted>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _requiredMissionLoaded;
		}

		public void OnMissionStarted(string missionId)
		{
			// Other mission starts are ignored; the flag, reset in OnStart, only ever turns true.
			if (missionId == _requiredMissionId)
				_requiredMissionLoaded = true;
		}
	}


	public class TutorialStep_Wait_For_Mission_005 : TutorialStep_Wait_For_Mission
	{
		public TutorialStep_Wait_For_Mission_005() : base(TutorialData.Step.Wait_For_Mission_005, "tutorial_mission_005") {}
	}
}
