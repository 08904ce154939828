/*
 * Base for side panels that slide in from the right of a campaign screen while fading in, then
 * slide back out and remove themselves. Create loads the panel from a resource path and attaches
 * it under the parent screen. Awake works out the on-screen and off-screen positions from the
 * subclass's GetSize and adds the move and fade components, so GetSize must already give a valid
 * size at Awake time. Init stores the mission. Show and Hide run both animations together, and
 * Hide also unlocks the play button on the bottom board.
 */
namespace Zenmetor.ContractKiller3
{
	using Model;
	using UnityEngine;
	using Zenmetor.UIAnimation;

	public abstract class CampaignScreenSidePanel : UIElement
	{
		public GameObject debugPanel;
		public LabelLocalization debugMissionInfo;

		protected PVECampaignScreen _campaignScreen;
		protected MissionRef _mission;

		private UIAnimationAlphaPanel _animationAlpha;
		private UIAnimationMoveAbsolute _animationMove;

		private Vector3 _localPos;
		private Vector3 _offScreenPos;

		public abstract Vector2 GetSize();

		protected static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen, string path)
		{
			var panel = UIElement.Create<CampaignScreenSidePanel>(path);
			if (parentScreen != null)
			{
				parentScreen.AttachElement(panel);
				panel.transform.parent = parentScreen.transform;
				panel.transform.localScale = Vector3.one;
				panel._campaignScreen = parentScreen;
			}

			return panel;
		}

		public virtual void Init(MissionRef mission, bool cheat)
		{
			_mission = mission;
			DrawMissionInfo();
		}

		bool _firstShow = true;
		/// <summary>
		/// _firstShow makes only the first call wait 2 frames before both animations start; later
		/// calls start after the given delay alone.
		/// </summary>
		public void Show(float delay)  // Time to start the slide animation
		{
			_animationMove.Setup(_offScreenPos, _localPos, delay, 0.5f, Interpolators.EasingType.CircularOut)
				.SetSkipFrame(_firstShow ? 2 : 0)
				.ForcePlay();
			_animationAlpha.Setup(0, 1, delay, 0.3f, Interpolators.EasingType.Linear)
				.SetSkipFrame(_firstShow ? 2 : 0)
				.ForcePlay();
			_firstShow = false;
		}

		public void Hide()
		{
			// Hide starts from the current position and the current alpha, so it can cut into a
			// running Show without a jump. Remove runs only when the move animation finishes, not
			// the shorter fade.
			_animationMove.Setup(transform.localPosition, _offScreenPos, 0, 0.5f, Interpolators.EasingType.CircularOut)
				.ForcePlay(
				() =>
				{
					Remove();
				});

			_animationAlpha.Setup(_animationAlpha.panel.alpha, 0, 0, 0.3f, Interpolators.EasingType.Linear)
				.ForcePlay();

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
		}

		public bool IsAnimating()
		{
			return _animationMove.isPlaying;
		}

		public virtual void OnPlayButton() {}

		protected virtual void Awake()
		{
			_localPos = GetLocalPosForPanel();
			_offScreenPos = GetOffsetScreenPosForPanel(_localPos.x);
			_animationAlpha = gameObject.AddComponent<UIAnimationAlphaPanel>();
			_animationMove = gameObject.AddComponent<UIAnimationMoveAbsolute>();
		}

		protected virtual Vector3 GetLocalPosForPanel()
		{
			// Example: with Utils.GetWidth returning 1024 and a panel 400 wide, x = 512 - 200 =
			// 312.
			Vector3 pos = new Vector3(Utils.GetWidth()/2 - GetSize().x/2, 0, 0);
			return pos;
		}

		protected virtual Vector3 GetOffsetScreenPosForPanel(float initXPos)
		{
			// The off-screen x is one panel width further right, e.g. 312 + 400 = 712, which is
			// where Show starts and Hide ends.
			Vector3 pos = new Vector3(initXPos + GetSize().x, 0, 0);
			return pos;
		}
	
		void DrawMissionInfo()
		{
			if (debugPanel != null)
				debugPanel.SetActive(false);
		}
	}
}
