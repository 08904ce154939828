/*
 * Builds the milestone view for a PVP event or a bracket event. Init loads the event's rewards
 * that have a positive score, sorts them by score, destroys old score lines and calls InitSlider.
 * InitSlider sets the points label, places the slider value between the neighbouring milestones
 * and adds a line at each milestone's progress. OnEnable rebuilds one reward plate per milestone
 * in the grid. Init must run first: OnEnable returns early while rewards are null, and Start uses
 * the grid and scroll view that Init sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
public class MilestonesPage : MonoBehaviour
{
	public LabelLocalization PointsLabel;
	public UISlider Slider;
	public Transform LinesParent;
	public string ScoreLinePrefab;
	public GameObject RewardsPlatePrefab;
	public LabelLocalization statusLabel;

	private List<PVPEventRewardRef> _rewards;
	private List<GameObject> _plates;
	private UIScrollView _scrollView;
	private UIGrid _uiGrid;
	private EventType _eventType;

	private void Start()
	{
		_uiGrid.Reposition();
		_scrollView.ResetPosition();
	}

	private void OnEnable()
	{
		if ( _rewards == null )
			return;

		long amount = 0;

		switch ( _eventType )
		{
			case EventType.PVPEvent:
				amount = Env.play.rules.gameState.AP;
				break;

			case EventType.PVPBracketEvent:
				amount = Env.play.rules.gameState.bracketEventPoints;
				break;
		}

		// Plates are recreated on every enable so their opened state follows the current points.
		_uiGrid.transform.DestroyChildren();

		// Walking backwards over the ascending list adds plates highest score first. Index 0, the
		// lowest score, is the one passed as grand.
		for ( int i = _rewards.Count - 1; i >= 0; i-- )
		{
			var reward = _rewards[i];
			CreateRewardsPlate( reward, (i == 0), amount );
		}

		_uiGrid.Reposition();
		_scrollView.ResetPosition();
	}

	public void Init( string id, UIScrollView scrollView, UIGrid uiGrid, EventType evtType )
	{
		_eventType = evtType;
		_scrollView = scrollView;
		_uiGrid = uiGrid;

		statusLabel.gameObject.SetActive( false );
		PointsLabel.gameObject.SetActive( true );
		Slider.gameObject.SetActive( true );

		switch ( evtType )
		{
			case EventType.PVPBracketEvent:
				string refId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
				_rewards = Env.play.rules.GetRewardsForBracketEvent(refId).FindAll(r => r.score > 0);
				break;

			case EventType.PVPEvent:
				_rewards = Env.play.rules.GetRewardsForEvent(id, false).FindAll(r => r.score > 0);
				break;
		}

		// Ascending by score, which the Find and FindLast searches below depend on.
		_rewards.Sort((x, y) => x.score.CompareTo(y.score));

		// Destroy all old score lines
		if (_plates != null)
		{
			while (_plates.Count > 0)
			{
				var go = _plates[0].gameObject;
				DestroyImmediate(go);
				_plates.RemoveAt(0);
			}
		}
		else
		{
			_plates = new List<GameObject>();
		}

		InitSlider();
	}

	void InitSlider()
	{
		int pointsEarned = 0;
		switch ( _eventType )
		{
		case EventType.PVPEvent:
			pointsEarned = Env.play.rules.gameState.AP;
			PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_AP_EARNED_DIGIT", pointsEarned);
			break;
		case EventType.PVPBracketEvent:
			pointsEarned = Env.play.rules.gameState.bracketEventPoints;
			PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_BRACKETPOINTS_EARNED_DIGIT", pointsEarned);
			break;
		}

		// Find rewards next to current score.
        PVPEventRewardRef reward1 = _rewards.FindLast(g => g.score <= pointsEarned); // before
		// On ascending scores this picks the nearest milestone above the points;
		// with points 50 and milestones 100, 200, reward2 is 100.
		PVPEventRewardRef reward2 = _rewards.Find(g => g.score > pointsEarned); // after

		// Interpolate and setup score bar between those
        float progress = 1f;
		// A null reward2 means the points reach or pass the top milestone, so the bar stays full.
		if ( reward2 != null)
		{
			// Cache
            float progress1 = 0f;
			long score1 = 0;
			if (reward1 != null)
			{
				score1 = reward1.score;
				progress1 = reward1.progress;
			}

            // Cache
			float progress2 = reward2.progress;
			long score2 = reward2.score;

			// Interpolate between milestones.
            progress = Mathf.Lerp(progress1, progress2, Mathf.InverseLerp(score1, score2, pointsEarned));
		}
        Slider.value = progress;

		// Create score lines for every milestone
		foreach ( PVPEventRewardRef reward in _rewards )
		{
			_plates.Add(CreateScoreLineAt(reward.progress));
		}
	}
	
	GameObject CreateScoreLineAt( float progress )
	{
		GameObject go = Utils.LoadAndInstantiate( ScoreLinePrefab );
		Transform transform = go.transform;
		transform.parent = LinesParent;
		
		Vector3 localPosition = Vector3.zero;
		// Progress is offset from the slider's centre: a width of 400 and progress 0.25 give x =
		// -100.
		localPosition.x = Mathf.RoundToInt( Slider.foregroundWidget.width * (progress - 0.5f) );
		transform.localPosition = localPosition;
		
		transform.localScale = Vector3.one;
		
		return go;
	}
	
	void CreateRewardsPlate( PVPEventRewardRef reward, bool grand, long pEarned )
	{
		long score = reward.score;
		// A reward counts as opened once the points equal or exceed its score.
		bool isTreasureBoxOpened = pEarned >= score;
		
		GameObject go = Utils.Instantiate( RewardsPlatePrefab );
		Utils.PlaceUnderAndApplyLayer( go, _uiGrid.transform );
		
		PVPEventScoreRewardsPlate plate = go.GetComponent<PVPEventScoreRewardsPlate>();
		plate.Init( reward.store_item_ids, isTreasureBoxOpened, grand, score, 
			_scrollView, _eventType );
	}
}
}
