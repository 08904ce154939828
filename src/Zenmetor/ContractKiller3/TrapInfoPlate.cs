/*
 * One trap's plate in the traps panel: Create instantiates the prefab and sets its store icon
 * once, and Init then sets the level text, the status text, the status colour and the plate
 * transparency.
 */
namespace Zenmetor.ContractKiller3
{
  using UnityEngine;

  [RequireComponent(typeof(UIWidget))]
  [RequireComponent(typeof(ColorizableElements))]
  public class TrapInfoPlate : MonoBehaviour
  {
    private const string PREFAB = "GUI/Menu/Prefabs/TrapInfoPlate";
    public enum Status
    {
      Active,
      Deactivated,
      NotEquipped
    }

    public StoreItemIcon icon;
    public LabelLocalization level;
    public LabelLocalization status;
    public float notEquippedAlpha;

    private ColorizableElements _color;
    private UIWidget _widget;

    /// <summary>
    /// The icon is set here once; Init later changes only the level, the status text and the
    /// colours.
    /// </summary>
    public static TrapInfoPlate Create(Model.TrapRef trap)
    {
      GameObject prefab = Utils.LoadAndInstantiate(PREFAB);
      TrapInfoPlate plate = prefab.GetComponent<TrapInfoPlate>();
      UIUtil.InitItemIconWithStoreItem(plate.icon, Env.play.GetStoreItemFor(trap));
      return plate;
    }

    /// <summary>
    /// The status enum value is used directly as the colour index (Active 0, Deactivated 1,
    /// NotEquipped 2), so the ColorizableElements colour entries must follow the enum order. The
    /// level label is hidden for level 0, and NotEquipped plates take notEquippedAlpha while all
    /// other statuses are opaque.
    /// </summary>
    public void Init(int level, Status status)
    {
      this.level.nonLocalizedText = Localization.Strings.GetStringFormat("LID_LEVEL_FORMAT", level);
      this.status.nonLocalizedText = GetLID(status);

      this.level.gameObject.SetActive(level > 0);
      _color.ApplyColor(colorIndex: (int) status, animate: true);
      var c = _widget.color;
      c.a = status == Status.NotEquipped ? notEquippedAlpha : 1.0f;
      _widget.color = c;
    }

    private void Awake()
    {
      _color = this.GetComponent<ColorizableElements>();
      _widget = this.GetComponent<UIWidget>();
    }

    private string GetLID(Status status)
    {
      switch (status)
      {
        case Status.Active:
          return Localization.Strings.GetString("LID_TRAP_STATUS_ACTIVE");
        case Status.Deactivated:
          return Localization.Strings.GetString("LID_TRAP_STATUS_DEACTIVED");
        case Status.NotEquipped:
          return Localization.Strings.GetString("LID_TRAP_STATUS_NOTEQUIPPED");
      }
      // Reached only for values outside the three enum members.
      return string.Empty;
    }
  }
}
