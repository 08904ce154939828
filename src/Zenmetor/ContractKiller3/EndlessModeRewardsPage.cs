/*
 * Builds a scrolling list of endless-mode score reward plates from two sets: common rewards and
 * chase rewards. Init stores both sets and calls Refresh, and Start runs the Fill coroutine. Fill
 * merges the sets into one list sorted from highest score to lowest, marks chase rewards the
 * stored high score has reached, and creates plates five per frame while the grid is hidden.
 * Later, Refresh either rebuilds everything when the plate count no longer matches, or ticks the
 * chase plates the high score now meets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	
public class EndlessModeRewardsPage : MonoBehaviour
{
	//---------------------------------------------------------------------------
    private const string REWARDS_PREFAB = "GUI/Menu/Prefabs/EndlessModeScoreRewardsPlate";
	
    //---------------------------------------------------------------------------
    public UIGrid uiGrid;
    public UIScrollView scroll;
    public GameObject loadingIndicator;
    
    //---------------------------------------------------------------------------
    private Transform _uiGridTr;
    /// <summary>
    /// The sets given to Init. Fill treats a null set as empty, and when both are null it only
    /// hides the loading indicator.
    /// </summary>
    private IEnumerable<ScoreRewardRef> _rewards;
    private IEnumerable<ScoreRewardRef> _chaseRewards;
    /// <summary>
    /// The merged, sorted list built by Fill. It stays null until Fill runs, so a Refresh before
    /// that does nothing.
    /// </summary>
    private List<EndlessModeReward> _commonRewards;

    //---------------------------------------------------------------------------
    private class EndlessModeReward
    {
        public ScoreRewardRef rewardRef;
        public bool chase;
        public bool chased;
    }

    //---------------------------------------------------------------------------
    private void Awake()
    {
        _uiGridTr = uiGrid.transform;
    }

    //---------------------------------------------------------------------------
    private void Start()
    {
        StartCoroutine(Fill());
    }

    //---------------------------------------------------------------------------
    public void Init(IEnumerable<ScoreRewardRef> rewards, IEnumerable<ScoreRewardRef> chaseRewards)
    {
        _rewards = rewards;
        _chaseRewards = chaseRewards;
        // If this runs before Start, _commonRewards is still null, so Refresh does nothing and
        // Start's Fill picks up these sets.
        Refresh();
    }

    //---------------------------------------------------------------------------
    private void CreateRewardsPlate(EndlessModeReward reward)
    {
        EndlessModeScoreRewardsPlate sr = UIElement.CreateNGUI<EndlessModeScoreRewardsPlate>(REWARDS_PREFAB, _uiGridTr);
        sr.Init(reward.rewardRef.drop_group, reward.rewardRef.score, reward.chase, reward.chased);
    }
    
    //---------------------------------------------------------------------------
    private void Refresh()
    {
        if(_commonRewards != null)
        {
            // For example, 8 rows against 6 grid children triggers a rebuild. Any running Fill is
            // stopped so two fills never add plates to the same grid, and the new Fill reads the
            // sets Init just stored.
            if (_commonRewards.Count != _uiGridTr.childCount)
            {
                _uiGridTr.DestroyChildren();
                _commonRewards = null;
                StopAllCoroutines();
                StartCoroutine(Fill());
            }
            else
            {
                //Refreesh chased rewards
                foreach (Transform tr in _uiGridTr)
                {
                    EndlessModeScoreRewardsPlate plate = tr.GetComponent<EndlessModeScoreRewardsPlate>();
                    if(plate != null && plate.GetChase())
                    {
                        // Only chase plates are ticked, and nothing here ever unticks one. For
                        // example, a high score of 12000 ticks a chase plate at 10000 but not one
                        // at 15000.
                        if (Env.play.rules.gameState.endlessModeHiScore >= plate.GetScore())
                        {
                            plate.SetChecked();
                        }
                    }
                }
            }
        }
    }

    //---------------------------------------------------------------------------
    private IEnumerator Fill()
    {
        if (_rewards == null && _chaseRewards == null)
        {
            loadingIndicator.SetActive(false);
            yield break;
        }

        _commonRewards = new List<EndlessModeReward>();
        if (_rewards != null)
        {
            foreach (ScoreRewardRef r in _rewards)
            {
                _commonRewards.Add(new EndlessModeReward {rewardRef = r, chase = false});
            }
        }

        if (_chaseRewards != null)
        {
            foreach (ScoreRewardRef chR in _chaseRewards)
            {
                _commonRewards.Add(new EndlessModeReward {rewardRef = chR, chase = true, chased = Env.play.rules.gameState.endlessModeHiScore >=chR.score});
            }
        }
        
        // Sorts in descending order, so scores 500, 2000, 1000 become 2000, 1000, 500.
        if (_commonRewards.Count > 1) 
        {
            _commonRewards.Sort((EndlessModeReward first, EndlessModeReward second) =>
            {
                return second.rewardRef.score.CompareTo(first.rewardRef.score);
            });
        }

        // Waits one frame before hiding the grid and building plates.
        yield return null;
        // The grid stays hidden while plates are created across frames, and is shown and laid out
        // once at the end.
        uiGrid.gameObject.SetActive(false);

        int i = 0;
        foreach (EndlessModeReward reward in _commonRewards)
        {
            CreateRewardsPlate(reward);
            i++;
            // Yields after every fifth plate. For example, 12 plates are created in three frames:
            // 5, 5, then 2, after which the grid is shown without another yield.
            if (i % 5 == 0)
            {
                yield return null;
            }
        }
        
        uiGrid.gameObject.SetActive(true);
        // The grid is laid out first, then the scroll view is reset against the new content.
        uiGrid.Reposition();
        scroll.ResetPosition();
        loadingIndicator.SetActive(false);
    }
}
}
