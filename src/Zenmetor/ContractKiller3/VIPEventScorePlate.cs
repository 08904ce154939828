/*
 * Shows a VIP score amount in short form and hides the regular look for the final entry.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventScorePlate : MonoBehaviour
    {
        public LabelLocalization Amount;
        public GameObject Regular;

        public void Init(long amount, bool isFinal)
        {
            Amount.nonLocalizedText = UIUtil.ToShortString(amount);
            Regular.SetActive(!isFinal);
        }
    }
}
