/*
 * Draws a star rating as two sprite strips whose widths are multiples of one star's atlas width.
 * SetCount accepts a store item (preferring its related weapon), an entity (zero unless it has
 * IStarsRef) or a raw count. A count of zero or less hides the plate.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ItemStarsPlate : MonoBehaviour
    {
        public UISprite Stars;
        public UISprite StarsBack;
        public LabelLocalization MultLabel;

        public bool IsMirrored;

        public int MaxCountToShow = 5;

        //--------------------------------------------------------------------------------------------------------------

        public void SetCount(StoreItemRef storeItem)
        {
            PlayerWeaponRef relatedWeapon = Env.play.GetRelatedWeapon(storeItem);
            SetCount(relatedWeapon == null ? storeItem.item : relatedWeapon);
        }

        public void SetCount(EntityRef entity)
        {
            SetCount(entity == null || !(entity is IStarsRef) ? 0 : (entity as IStarsRef).stars);
        }
        
        public void SetCount(float count)
        {
            gameObject.SetActive(count > 0);

            // Counts above MaxCountToShow collapse to one star plus a multiplier label. For
            // example, 3.5 gives a fill of 3.5 stars over a background of 4, while 7 with max 5
            // shows one star and "x 7.0", or "7.0 x" when mirrored.
            float fakeCount = count > MaxCountToShow ? 1 : count;
			
			MultLabel.nonLocalizedText = !(count > MaxCountToShow) ? string.Empty : !IsMirrored ? "x " + count.ToString("#.0") : count.ToString("#.0") +" x";

            Stars.width = Mathf.FloorToInt(fakeCount * Stars.GetAtlasSprite().width);
            StarsBack.width = Mathf.FloorToInt(Mathf.Ceil(fakeCount) * StarsBack.GetAtlasSprite().width);
        }
    }
}
