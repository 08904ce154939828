/*
 * Base row for VIP event rewards. It shows the claimed state, the grand badge look, the
 * hard-currency amount, and the link to the scroll view.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
    public abstract class VIPEventRewardPlate : MonoBehaviour
    {
        public UIWidget Plate;
        public GameObject Obtained;
        public GameObject Regular;
        public GameObject Grand;
        public LabelLocalization BadgeText;
        public LabelLocalization Hc;

        public void Init(bool obtained, string badgeLid, long hc, UIScrollView scrollView)
        {
            Obtained.SetActive(obtained);
            if (obtained)
            {
                Plate.alpha = 0.5f;
            }

            // Grand applies only to a reward with a badge that is not yet claimed. A claimed badge
            // reward falls back to the regular look.
            var isBadgeAward = !string.IsNullOrEmpty(badgeLid);
            var grand = isBadgeAward && !obtained;

            Regular.SetActive(!grand);
            Grand.SetActive(grand);
            // The badge text is written only in the grand case, so regular rows leave it
            // unchanged.
            if (grand)
            {
                BadgeText.nonLocalizedText = Zenmetor.Localization.Strings.GetString(badgeLid);
            }

            Hc.nonLocalizedText = UIUtil.ToShortString(hc);

            // The plate object must carry a UIDragScrollView.
            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
        }
    }
}
