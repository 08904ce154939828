/*
 * Shows the endless-mode leaderboard. Start reads the leaderboard name from the endless-mode rules
 * and hands it to the base page's Init, together with the entry cap, plate prefab path, scroll
 * view, grid and rank callback, then asks the base to update. The base page then runs the two
 * overridden requests: ranks 1 through the cap, and the player's own entry. Each request answers
 * through the base callbacks. The public Init must run before Start so the rank callback gets
 * forwarded.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
public class EndlessModeLeaderboardsPage : LeaderboardsPage
{ 
	public UIScrollView scroll;
	public UIGrid grid;
	public int maxEntries;

	/// <summary>
	/// Set by the public Init and passed to the base Init in Start. It is null if Init was not
	/// called before Start.
	/// </summary>
	private Action<zenmetor.Gluon.RankedLeaderboardEntry> _onPlayerRankReceived;
	private Transform	_tr;
	//---------------------------------------------------------------------------
	public void Init(Action<zenmetor.Gluon.RankedLeaderboardEntry> onPlayerRankReceived)
	{
		_onPlayerRankReceived = onPlayerRankReceived;
	}
	
	//---------------------------------------------------------------------------
	private void Awake()
	{
		_tr = transform;
		// The player's own plate starts hidden before any leaderboard reply arrives.
		LowPlate.gameObject.SetActive(false);
	}

	//---------------------------------------------------------------------------
	private void Start()
	{
		string leaderboardId = Env.play.rules.GetEndlessModeRules().GetEndlessModeLeaderboardName();
		// Ties this page to the leaderboard named by the endless-mode rules. maxEntries becomes
		// the upper end of the rank range requested later.
		Init(leaderboardId, maxEntries, "GUI/Menu/Prefabs/Social/EndlessModeLeaderboardPlate", scroll, grid, 0, _onPlayerRankReceived);
		UpdateLeaderBoards();
	}

	//---------------------------------------------------------------------------
	protected override void GetLeaderboardsEntriesByRank()
	{
		// Ranks start at 1, so this asks for ranks 1 through _maxEntries as player entities.
		Env.gluon.GetLeaderboardEntriesByRankRange(_id, 1, this._maxEntries, zenmetor.Gluon.EntityType.PLAYER, 
		                                           OnLeaderboardEntriesReceived);
	}

	//---------------------------------------------------------------------------
	protected override void GetMyLeaderboards()
	{
		Env.gluon.GetLeaderboardPlayerEntry(_id, OnLeaderboardMyEntryReceived);
	}
	
	//---------------------------------------------------------------------------
	protected override void ActionComplete()
	{
		base.ActionComplete();
		
		// With no own entry received, the low plate stays hidden.
		if(_myEntry == null && LowPlate != null)
		{
			LowPlate.gameObject.SetActive(false);
		}

		//Empty list or scores weren't received
		if(_actionsToDo <= 0 && gameObject.activeInHierarchy) //hotfix ContractKiller3-45896 для некоторых реквестов может быть вызван ActionComplete уже после того как диалог закрылся
		{
			if(_allEntries == null || _allEntries.Count == 0)
			{
				// The status label appears only while the error plate is hidden, so the empty-list
				// message and the error are not shown together.
				if(statusLabel != null && !errorPlate.activeSelf)
				{
					statusLabel.gameObject.SetActive(true);
				}
			}
		}
	}
	
	//---------------------------------------------------------------------------
	protected override void InitLeaderboardPlate(LeaderboardPlate plate, zenmetor.Gluon.RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine)
	{
		if(plate != null)
		{
			// Same call as the clan page, except that the second argument is false here.
			plate.Init(entry, false, scrollView, isMine, true);
		}
	}

	//---------------------------------------------------------------------------
	protected override string GetDefaultSearchText()
	{
		// Search below does nothing here, so there is no hint text.
		return string.Empty;
	}

	//---------------------------------------------------------------------------
	protected override void Search()
	{
	}

	protected override int GetMinNameLength()
	{
		return 1;
	}
}
}
