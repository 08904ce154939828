/*
 * Holds the label and icon references for a trap state plate; it has no behaviour of its own.
 */
namespace Zenmetor.ContractKiller3
{
  using UnityEngine;

  public class TrapStatePlate : MonoBehaviour
  {
    public LabelLocalization descriptionLabel;
    public LabelLocalization effectLabel;
    public LabelLocalization levelLabel;
    public StoreItemIcon itemIcon;
  }
}
