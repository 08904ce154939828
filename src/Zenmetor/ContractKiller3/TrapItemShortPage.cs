/*
 * A compact trap tile that shows a level passed in by the caller and a hint with the store item's
 * localized text when pressed.
 */
namespace Zenmetor.ContractKiller3
{
  using Model;
  using UnityEngine;

  public class TrapItemShortPage : UIElement
  {
    public StoreItemIcon trapIcon;
    public LabelLocalization level;
    public GameObject shadow;

    private UIWidget _colliderWidget;
    private string _hintLid;

    void Awake()
    {
      // The hint helper calls OnHint by method name, so renaming that method breaks the hint.
      _colliderWidget = HintForUIElement.AddHintHelper(this, "OnHint");
    }

    public static TrapItemShortPage Create()
    {
      return Create<TrapItemShortPage>("GUI/Menu/Prefabs/TrapsPlateShort");
    }

    public void Init(StoreItemRef trapStoreItemRef, int trapLevel)
    {
      _hintLid = trapStoreItemRef.lid;

      UIUtil.InitItemIconWithStoreItem(trapIcon, trapStoreItemRef);
      level.nonLocalizedText = Localization.Strings.GetStringFormat("LID_LEVEL_FORMAT", UIUtil.ToShortString(trapLevel));
      // Level 0 shades the tile, so the parameterless TrapsShortPageGrid.Init shades every tile.
      shadow.SetActive(trapLevel == 0);
    }

    private void OnHint()
    {
      HintForUIElement.ShowHint(_colliderWidget, _hintLid);
    }
  }
}
