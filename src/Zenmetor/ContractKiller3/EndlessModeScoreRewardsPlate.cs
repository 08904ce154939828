/*
 * One row of the endless-mode reward list: a score threshold, its reward items, and for chase rows
 * an extra block plus a checkbox ticked once the score is reached. Init compares a generated drop
 * with the group's possible drop. If both have the same count and it is under four, those items
 * are shown directly. Otherwise ProcessPossibleDrop picks up to two items that carry all of their
 * subgroup's weight, and a drop button opens a dialog listing the remaining items. The subgroup
 * table is static, so every plate shares it, and it is emptied and refilled on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;


namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UIWidget))]
    public class EndlessModeScoreRewardsPlate: UIElement
    {
        //---------------------------------------------------------------------------
        public EventRewards         rewards;
        public GameObject           platePrefab;
        public LabelLocalization    score;
        public GameObject           chaseBlock;
        public GameObject           checkBox;
        public Color                chaseColor;
        public Color                commonColor;
        public UIWidget[]           colorizedItems;
        public GameObject           dropButton;

        //---------------------------------------------------------------------------
        private bool                                            _chase;
        private long                                            _score;
        /// <summary>
        /// The group's possible drop. ProcessPossibleDrop removes the items it shows, and
        /// OnViewDrop lists what remains.
        /// </summary>
        private List<DropRef>                                   _possibleDrop = new List<DropRef>();

        //---------------------------------------------------------------------------
        private static Dictionary<string, List<DropRef>>        _subgroups = new Dictionary<string, List<DropRef>>();
        
        //---------------------------------------------------------------------------
        public bool GetChase()
        {
            return _chase;
        }

        //---------------------------------------------------------------------------
        public long GetScore()
        {
            return _score;
        }
        
        //---------------------------------------------------------------------------
        public void Init(string dropGroup, long score, bool chase, bool chased)
        {
            _chase = chase;
            _score = score;

            this.score.nonLocalizedText = Strings.GetStringFormat("LID_ENDLESS_MODE_SCORE_DIGIT", UIUtil.ToShortString(score));
            List<StoreItemRef> items = Env.play.rules.GenerateDrop(dropGroup);
            _possibleDrop = Env.play.GetPossibleDrop(dropGroup).ToList();

            // For example, 3 generated items against 3 possible items are shown directly with the
            // button hidden. 4 items, or counts that differ, take the other branch.
            if (items.Count == _possibleDrop.Count && items.Count < 4)
            {
                dropButton.SetActive(false);

                List<string> itemIds = items.ConvertAll(storeItemRef => storeItemRef.id);
                rewards.Init(itemIds, false, platePrefab);
            }
            else
            {
                List<string> itemIds = ProcessPossibleDrop();
                if (itemIds.Count > 0)
                {
					var hasDrop = _possibleDrop.Count > 0;
					dropButton.SetActive(hasDrop);
					if (hasDrop)
					{
						// The empty id makes EventRewards receive one more id than it creates
						// plates for, which moves its drop button to the rightmost slot. For
						// example, 2 picked items plus the empty id place the plates in the left
						// and middle slots of the three-item layout, and the button on the right.
						itemIds.Add(string.Empty);
					}
                    rewards.Init(itemIds, false, platePrefab);
                }
                else
                {
                    // No subgroup has a single item holding all its weight, so every item layout
                    // is hidden and only the drop button remains.
                    rewards.OneItem.SetActive(false);
                    rewards.TwoItems.SetActive(false);
                    rewards.ThreeItems.SetActive(false);
                    dropButton.SetActive(true);
                }
            }

            chaseBlock.SetActive(_chase);

            // Reset first because SetChecked shows the checkbox only on chase rows.
            checkBox.SetActive(false);
            if (chased)
            {
                SetChecked();
            }

            Color bornColor = chase ? chaseColor : commonColor;
            foreach (UIWidget wc in colorizedItems)
            {
                // Only widgets active at this moment take the colour; inactive ones keep their
                // own.
                if (wc.gameObject.activeSelf)
                {
                    wc.color = bornColor;
                }
            }
        }

        //---------------------------------------------------------------------------
        private List<string> ProcessPossibleDrop()
        {
            foreach (List<DropRef> drp in _subgroups.Values)
            {
                drp.Clear();
            }            

            //Devide drop by subgroups
            foreach (DropRef dr in _possibleDrop)
            {
                List<DropRef> subgroup;
                // TryGetValue leaves subgroup null when the key is missing, so a new list is
                // created and stored under that key.
                _subgroups.TryGetValue(dr.dropSubGroup, out subgroup);
                if (subgroup == null)
                {
                    subgroup = new List<DropRef>();
                    _subgroups[dr.dropSubGroup] = subgroup;
                }

                subgroup.Add(dr);
            }

            //Find most weighted item
            List<string> itemIds = new List<string>();
            foreach (KeyValuePair<string, List<DropRef>> sub in _subgroups)
            {
                // For example, weights 0 and 5 sum to 5, and the item weighing 5 matches within
                // 0.001, so it is shown. Weights 2 and 3 sum to 5, no single item matches, and
                // that subgroup adds nothing.
                float weightSum = sub.Value.Sum(dr => dr.weight);
                DropRef itemToShow = sub.Value.Find(dr => (Mathf.Abs(dr.weight - weightSum) < 0.001f));
                if (itemToShow != null)
                {
                    itemIds.Add(itemToShow.storeItemId);
                    // Removing the item leaves only the items not on the plate for the drop
                    // dialog.
                    _possibleDrop.Remove(itemToShow);

                    // Stopping at two keeps EventRewards at three ids at most once Init appends
                    // the empty id.
                    if (itemIds.Count >= 2)
                    {
                        break;
                    }
                }
            }

            return itemIds;
        }

        //---------------------------------------------------------------------------
        public void SetChecked()
        {
            if (_chase)
            {
                checkBox.SetActive(true);
            }
        }

        //---------------------------------------------------------------------------
        public void OnViewDrop()
        {
            if (_possibleDrop.Count > 0)
            {
                // The dialog opens only if some possible drop remains after the shown items were
                // removed.
                DropDialog.Create(_possibleDrop, Strings.GetString("LID_POSSIBLE_DROP"), null);
            }
        }
    }
}
