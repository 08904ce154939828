/*
 * A trap tile for the landing page that reads the trap's current level, spare parts and evolve
 * availability from live game rules, and on tap opens the store on that trap.
 */
namespace Zenmetor.ContractKiller3
{
  using Model;
  using UnityEngine;
  using Localization;

  public class TrapItemLandingPage : UIElement
  {
    public StoreItemIcon trapIcon;
    public LabelLocalization level;
    public GameObject evolutionBadge;
    public LabelLocalization evolutionBadgeLabel;
    public GameObject shadow;

    private TrapRef _trapRef;
    private StoreItemRef _trapStoreItemRef;

    public static TrapItemLandingPage Create()
    {
      return Create<TrapItemLandingPage>("GUI/Menu/Prefabs/TrapsPlateLanding");
    }

    /// <summary>
    /// The store item's item must be a TrapRef; RefreshContent can be called again later to pick up
    /// new rule values.
    /// </summary>
    public void Init(StoreItemRef trapStoreItemRef)
    {
      _trapStoreItemRef = trapStoreItemRef;
      _trapRef = trapStoreItemRef.item as TrapRef;

      evolutionBadgeLabel.nonLocalizedText = "!";

      RefreshContent();
    }

    public void RefreshContent()
    {
      int trapLevel = Env.play.rules.GetTrapLevel(_trapRef);
      int availableTrapsCount = Env.play.rules.GetTrapCount(_trapRef);
      bool evolvingIsAvailable = Env.play.HasTrapEvolving(_trapRef);

      UIUtil.InitItemIconWithStoreItem(trapIcon, _trapStoreItemRef);
      level.nonLocalizedText = Localization.Strings.GetStringFormat("LID_LEVEL_FORMAT", UIUtil.ToShortString(trapLevel));
      // Shaded only for a trap that has neither a level nor any collected parts.
      shadow.SetActive(availableTrapsCount == 0 && trapLevel == 0);
      evolutionBadge.SetActive(evolvingIsAvailable);
    }

    /// <summary>
    /// The first callback sets the store's default category before the switch; the second selects
    /// this trap once the store screen has updated.
    /// </summary>
    public void OnTapPressed()
    {
      ScreensManager.Instance.SwitchTo<StoreScreen>(screen =>
      {
        StoreScreen.SetupAsDefault(_trapStoreItemRef.category_id);
      }, screen =>
      {
        (screen as StoreScreen).SelectAfterUpdate(_trapRef.id);
      }
      );
    }
  }
}
