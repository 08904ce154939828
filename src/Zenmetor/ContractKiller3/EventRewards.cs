/*
 * Lays out one, two or three reward plates from a list of item ids, and places a drop button. Each
 * Init removes earlier plates and resets the button's x to 0. It then creates a plate under a slot
 * for every non-empty id, activates the layout matching the id count, and moves the button to the
 * rightmost slot when some ids produced no plate. Calling the three-argument Init switches
 * colouring off for this component.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class EventRewards : MonoBehaviour
	{
		//------------------------------------------------------------------------
        public Transform    dropButtonTransform;
		public GameObject	OneItem;
		public GameObject	TwoItems;
		public Transform	ItemOffsetLeftOfTwo;
		public Transform	ItemOffsetRightOfTwo;
		public GameObject	ThreeItems;
		public Transform	ItemOffsetLeftOfThree;
		public Transform	ItemOffsetRightOfThree;

        /// <summary>
        /// Set to false by the three-argument Init and never set back in this class. After that
        /// call, colours passed to the four-argument Init are ignored.
        /// </summary>
        private bool        _colored = true;
		
		//------------------------------------------------------------------------
		readonly List<UIElement> _plates = new List<UIElement>();

        //------------------------------------------------------------------------
        public void Init(IList<string> itemIds, bool grand, GameObject platePrefab)
        {
            _colored = false;
            Init(itemIds, grand, platePrefab, null);
        }

		//------------------------------------------------------------------------
        public void Init(IList<string> itemIds, bool grand, GameObject platePrefab, Color? color)
		{
			RemoveOldPlates();
            Color? plateColor = _colored ? color : null;
			
			// Any other count, including 0, returns right after the old plates are removed and the
			// button is reset, leaving the layouts as they were.
			switch(itemIds.Count)
			{
			// Only the one-item case creates plates with single set to true.
			case 1:  CreateRewardPlate(itemIds[0], OneItem.transform, platePrefab, true, grand, plateColor); break;
			case 2:  CreateRewardPlate(itemIds[0], ItemOffsetLeftOfTwo, platePrefab, false, grand, plateColor);
					 CreateRewardPlate(itemIds[1], ItemOffsetRightOfTwo, platePrefab, false, grand, plateColor); break;
			case 3:  CreateRewardPlate(itemIds[0], ItemOffsetLeftOfThree, platePrefab, false, grand, plateColor);
					 // The middle plate of three goes directly under the ThreeItems object.
					 CreateRewardPlate(itemIds[1], ThreeItems.transform, platePrefab, false, grand, plateColor);
					 CreateRewardPlate(itemIds[2], ItemOffsetRightOfThree, platePrefab, false, grand, plateColor); break;
			default: return;
			}

			OneItem.SetActive(itemIds.Count == 1);
			TwoItems.SetActive(itemIds.Count == 2);
			ThreeItems.SetActive(itemIds.Count == 3);

            // Fewer plates than ids means some ids were empty. For example, ids a, b and an empty
            // id give two plates, and the button moves to ItemOffsetRightOfThree's x.
            if (_plates.Count < itemIds.Count && dropButtonTransform != null)
            {
                Vector3 pos = dropButtonTransform.localPosition;
                if (itemIds.Count == 3)
                {
                    pos.x = ItemOffsetRightOfThree.localPosition.x;
                }
                else if (itemIds.Count == 2)
                {
                    pos.x = ItemOffsetRightOfTwo.localPosition.x;
                }

                dropButtonTransform.localPosition = pos;
            }
		}
		
		//------------------------------------------------------------------------
		private void CreateRewardPlate(string id, Transform parent, GameObject prefab, bool single, bool grand, Color? color)
		{
			// An empty id reserves a slot without creating a plate.
			if (string.IsNullOrEmpty(id))
			{
				return;
			}
			
			EventRewardConsumableItemPlate plate	= UIElement.CreateNGUI<EventRewardConsumableItemPlate>(prefab, parent);
			
			plate.Init(id, single, grand, color);
			
			_plates.Add(plate);
		}
		
		//------------------------------------------------------------------------
		private void RemoveOldPlates()
		{
            if (dropButtonTransform != null)
            {
                Vector3 pos = dropButtonTransform.localPosition;
                pos.x = 0;
                dropButtonTransform.localPosition = pos;
            }

			foreach (UIElement plate in _plates)
			{
				plate.Remove();
			}
			_plates.Clear();
		}
	}
}
