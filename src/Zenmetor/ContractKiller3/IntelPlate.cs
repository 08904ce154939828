/*
 * Shows a chapter's intel progress and boss state, and animates a newly earned intel point flying
 * into its bar. Init sums total and collected intel over the chapter's missions, lights that many
 * bars, and activates one boss icon with matching text. When a last completed mission is given,
 * the passed list is used in place of the player's stored completed missions. TryPlayAnimation
 * flies AnimatedIntel from the mission node to the first dim bar, then calls Init with no last
 * mission to show the stored state. Show and Hide slide the plate between its rest position and
 * 600 units to its left.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;

namespace Zenmetor.ContractKiller3
{
public class IntelPlate : MonoBehaviour
{
	public GameObject CollectAll;
	public LabelLocalization BossInfo;
	public GameObject IntelBarsContainer;
	public UIWidget[] IntelBars;
	public GameObject IconBossFoundAvailable;
	public GameObject IconBossFoundUnavailable;
	public GameObject IconBossKilled;
	public GameObject AnimatedIntel;

	/// <summary>
	/// This is cleared at the start of each TryPlayAnimation, and IsAnimating reports whether
	/// anything in it is still playing.
	/// </summary>
	private UIAnimationList _animations = new UIAnimationList( 16 );
	private ChapterRef _chapter;
	private MissionRef _lastCompletedMission;
	/// <summary>
	/// It starts true because the plate begins in place, so Show does nothing until Hide has run.
	/// </summary>
	private bool _isShown = true;
	private Vector3 _localPos;


	private void Awake()
	{
		_localPos = transform.localPosition;
	}

	public void Init( ChapterRef currentChapter, MissionRef lastCompletedMission, List<CompletedMissionData> completedMissionsExceptLast )
	{
		_chapter = currentChapter;
		_lastCompletedMission = lastCompletedMission;

		var completedMissions = lastCompletedMission == null
			? Env.play.rules.gameState.PlayerData.CompletedMissions_02
			: completedMissionsExceptLast;

		var chapterMissions = Env.play.reference.GetAll<MissionRef>()
			.Where( m => m.chapter_ref == currentChapter );
		// LINQ's First throws if the chapter has no boss mission.
		var boss = chapterMissions.First( m => m.mission_type == MissionType.boss );

		// The total counts intel from every chapter mission, while the collected sum counts only
		// completed missions with positive intel.
		int totalChapterIntel = chapterMissions.Select( m => m.intel ).Sum();
		int collectedChapterIntel = chapterMissions
			.Where( m => m.intel > 0 && Env.play.rules.IsMissionCompleted( m.id, completedMissions ) )
			.Select( m => m.intel )
			.Sum();

		SetupIntelBar( collectedChapterIntel, totalChapterIntel );

		bool isShown			= Env.play.IsMissionShown( boss.id, completedMissions );
		bool isBossPlayable		= Env.play.rules.IsMissionRequirementsMet( boss.id );
		bool isBossCompleted	= Env.play.rules.IsMissionCompleted( boss.id, completedMissions );

		// Everything is reset first so that exactly one of the three boss icons ends up active.
		IntelBarsContainer.SetActive( false );
		CollectAll.SetActive( false );
		IconBossFoundAvailable.SetActive( false );
		IconBossFoundUnavailable.SetActive( false );
		IconBossKilled.SetActive( false );

		string newInfo = string.Empty;
		if ( isBossCompleted )
		{
			IconBossKilled.SetActive( true );
			newInfo = Strings.GetString("LID_BOSS_KILLED");
		}
		else
		{
			if ( isShown && isBossPlayable )
			{
				IconBossFoundAvailable.SetActive( true );
				IntelBarsContainer.SetActive( true );
				newInfo = Strings.GetString("LID_BOSS_FOUND");
			}
			else
			{
				// This branch covers a boss that is not completed and not both shown and playable.
				// The collect-all hint appears only while the boss is still hidden.
				CollectAll.SetActive( !isShown );
				IconBossFoundUnavailable.SetActive( true );
				IntelBarsContainer.SetActive( true );
				newInfo = Strings.GetString("LID_BOSS_FOUND");
			}
		}

		// The text animates only when it changes, so rebuilding after the intel animation doesn't
		// replay it for the same text.
		if ( BossInfo.nonLocalizedText != newInfo )
		{
			UIAnimationPresets.SetTextAndAnimate( BossInfo, newInfo, 0.3f, 0.1f, 0.5f );
		}

		Show();
	}

	public void Show()
	{
		Show( 0 );
	}

	public void Show( float delay )
	{
		if ( _isShown ) return;

		gameObject.SetActive( true );
		gameObject.AddMissingComponent<UIAnimationMoveAbsolute>()
			.Setup( offScreenPos, _localPos, delay, 0.5f, EasingType.CircularOut )
			.ForcePlay( null );

		_isShown = true;
	}

	public void Hide()
	{
		if (!_isShown)
			return;

		gameObject.AddMissingComponent<UIAnimationMoveAbsolute>()
			.Setup(_localPos, offScreenPos, 0, 0.5f, EasingType.CircularOut)
			.ForcePlay(() => gameObject.SetActive(false));

		_isShown = false;
	}

	public void TryPlayAnimation( MissionNodePlate completedMissionNode )
	{
		_animations.Clear();

		if ( _lastCompletedMission != null && _lastCompletedMission.chapter_ref == _chapter )
		{
			if ( _lastCompletedMission.intel > 0 )
			{
				UIWidget target = null;
				// SetupIntelBar lights bars from the start, so the first bar below full alpha is
				// the next one to fill. If every bar is lit, no animation plays.
				foreach ( var widget in IntelBars )
				{
					if ( widget.alpha < 1 )
					{
						target = widget;
						break;
					}
				}

				if ( target != null )
				{
					AnimatedIntel.SetActive( true );

					// The node's world position is converted into AnimatedIntel's parent space,
					// because the move animation works in local positions.
					Vector3 start = AnimatedIntel.transform.parent
						.InverseTransformPoint( completedMissionNode.transform.position );

					// The pop, unpop, move and shake animations are staged by their delays. The
					// point grows, shrinks back while travelling to the bar, and then shakes.
					_animations.Add( AnimatedIntel                              // pop
						.AddComponent<UIAnimationScaleAbsolute>()
						.Setup( 1f, 3f, 0f, 0.8f, EasingType.CircularOut )
						.Play() );

					_animations.Add( AnimatedIntel                              // unpop
						.AddComponent<UIAnimationScaleAbsolute>()
						.Setup( 3f, 1f, 0f, 1.3f, EasingType.ExponentialOut )
						.SetDelayBeforeStart( 1.3f )
						.Play() );

					_animations.Add( AnimatedIntel                              // move from node to intel bar
						.AddMissingComponent<UIAnimationMoveAbsolute>()
						.Setup( start, target.transform.localPosition, 1.3f, 1.3f, EasingType.ExponentialOut )
						.Play() );

					_animations.Add( AnimatedIntel                              // shake
						.AddComponent<UIAnimationScaleAbsolute>()
						.Setup( 1f, 1.2f, 0.0f, 0.5f, EasingType.CircularIn )
						.SetLoopParameters( true, false )
						.SetDelayBeforeStart( 2.6f )
						.Play() );

					// When the longest animation ends, the plate is rebuilt from stored player
					// data, and the boss icon that Init turned on pops in with scale and fade.
					_animations.GetLongest().onFinish = () =>
					{
						AnimatedIntel.SetActive( false );
						Init( _chapter, null, null );

						GameObject targetIcon = IconBossFoundAvailable.activeSelf
							? IconBossFoundAvailable
							: (IconBossFoundUnavailable.activeSelf ? IconBossFoundUnavailable : null);

						if ( targetIcon != null)
						{
							targetIcon.AddMissingComponent<UIAnimationScaleAbsolute>()
								.Setup( 2f, 1, 0, 0.5f, EasingType.CircularOut)
								.Play();

							targetIcon.AddMissingComponent<UIAnimationAlpha>()
								.Setup( 0, 1, 0, 0.5f)
								.Play();
						}
					};
				}
			}
			else if (_lastCompletedMission.mission_type == MissionType.boss)  // Story boss
			{
				// A boss completion has no intel to fly, so the plate is only refreshed.
				Init( _chapter, null, null );
			}
		}
	}

	public bool IsAnimating()
	{
		return _animations.IsPlaying();
	}

	// _________________________________________________________________________
	// support

	private void SetupIntelBar(int now, int total)
	{
		// Bar i is lit when i < now and visible when i < total. For example, now 2 and total 3
		// with 5 bars gives lit, lit, dim, hidden, hidden.
		foreach (var w in IntelBars)
		{
			w.alpha = now <= 0 ? 0.3f : 1f;
			w.gameObject.SetActive( total > 0 );

			now--;
			total--;
		}
	}

	private Vector3 offScreenPos
	{
		get
		{
			return _localPos + new Vector3( -600.0f, 0.0f, 0.0f );
		}
	}
}
}
