using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A scripted mission of the tutorial: completes when the mission's gameplay starts. When the
	/// step starts in the menu it opens the mission's briefing on the campaign screen, and Play
	/// there lets the tutorial start the mission itself (TutorialProps.MissionStartedByTutorial).
	/// When the mission is already under way (the player started it from its briefing) the step
	/// only waits. The mission id is in the play reference under "tutorial_" plus the step's name
	/// in lower case, e.g. "tutorial_mission_002".
	/// </summary>
	public class TutorialStep_Mission : TutorialStep_CampaignScreen
		, Message.ISubscriber
		, MessageGame.ISubscriber
		, TutorialPlayPressedOnBriefingMessage.ISubscriber
	{
		private const string MISSION_PARAM_PREFIX = "tutorial_";

		/// <summary>
		/// The step that waits for Play on its mission's briefing, if any.
		/// </summary>
		private static TutorialStep_Mission _waitingToStart;

		private MissionRef _mission;
		private bool _gameplayStarted;

		public TutorialStep_Mission(TutorialData.Step tutorialStep)
			: base(tutorialStep)
		{
		}

		public static bool IsWaitingToStart(string missionId)
		{
			return _waitingToStart != null && _waitingToStart._mission.id == missionId;
		}

		protected override void OnStart()
		{
			_gameplayStarted = false;
			string missionId = RefUtils.GetString(Env.play.reference, MISSION_PARAM_PREFIX + Type.ToString().ToLowerInvariant());
			_mission = Env.play.reference.Get<MissionRef>(missionId);

			GameMessenger.Get<MessageGame>().Subscribe(this);

			if (Env.flags.Has(EnvFlags.GameplayRunning))
				return;

			_waitingToStart = this;
			GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Subscribe(this);
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			HideMessage();
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();

			GameMessenger.UnsubscribeFromAll(this);
			if (_waitingToStart == this)
				_waitingToStart = null;
		}

		protected override bool IsComplete()
		{
			return _gameplayStarted;
		}

		protected override void CampaignScreenOpened(PVECampaignScreen screen)
		{
			if (_waitingToStart != this)
				return;

			// Init waits for the map to finish reorganizing.
			screen.Init(campaignScreen =>
			{
				campaignScreen.SelectChapter(_mission.chapter_ref);
				campaignScreen.ShowSidePanelForMission(_mission, false);
			});
			ShowMessage("LID_TUT_PLAY_MISSION");
		}

		public void OnTutorialPlayPressedOnBriefing()
		{
			if (_waitingToStart != this)
				return;

			_waitingToStart = null;
			HideMessage();

			PrototypeGame.Mission = MissionDescriptor.CreatePVE(_mission);
			PrototypeGame.Start();
		}

		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.GameplayStarted)
				_gameplayStarted = true;
		}
	}
}
