/*
 * One selectable entry on a fuse screen, showing an item offered as fuse material for itemForFuse:
 * its power or level, stars, XP per unit and a chosen count. Init gets the count limit and XP from
 * the rules. The owner then calls Refresh to say whether adding is allowed and whether the target
 * is overpowered. OnPlus and OnMinus change FuseItem.count through SetCount, which clamps it, and
 * then report back through the onChange callback. An optional one-time callback runs after
 * successful plus presses until it returns true.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class FuseItemPlate : MonoBehaviour
	{
		public UIWidget Frame;
		public UIWidget RootWidget;			//	for alpha changing
		public GameObject PowerBlock;
		public LabelLocalization PowerLabel;
		public GameObject LevelBlock;
		public LabelLocalization LevelLabel;
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public ItemStarsPlate Stars;
		public GameObject AmountBlock;
		public LabelLocalization AmountLabel;
		public LabelLocalization AmountMaxLabel;
		public LabelLocalization XpLabel;
		public GameObject ButtonPlus;
		public GameObject ButtonMinus;
		public GameObject FadePlate;
		public UIAnimationAutoPlay OverpoweredAnimation;
		public UIAnimationAutoPlay InsufficientSlotsAnimation;
		public UIWidgetOverflow IconOffset;
		public StoreItemIcon Icon;

		public FuseItemData FuseItem { get; private set; }

		public float InactiveRootWidgetAlpha = 1;
		public float HighlightedFrameAlpha  = 0.34f;

		private Func<bool> _oneTimeOnPlusAction;
		private long _maxCount;
		private bool _addEnabled;
		private bool _overpowered;
		private Action<FuseItemPlate> _onChange;
		private bool _isCountable;
		private long _xpPerItem;

		public void Init(	EntityRef itemForFuse, int itemInventoryIndex, EntityRef fusedItem, int fusedItemInventoryIndex, Action<FuseItemPlate> onChange)
		{
			// Only countable items and support drone weapons show the amount block in SetCount.
			_isCountable = fusedItem is ICountableRef || fusedItem is SupportDroneWeaponRef;
			
			FuseItem = new FuseItemData();
			FuseItem.id = fusedItem.id;
			FuseItem.inventoryIndex = fusedItemInventoryIndex;
			FuseItem.count = 0;

		    // Upper bound for FuseItem.count. SetCount clamps every count into 0.._maxCount.
		    _maxCount = Env.play.rules.GetItemFuseCountMax(itemInventoryIndex, fusedItem, fusedItemInventoryIndex);

			_onChange = onChange;

			string iconPath = Env.play.GetFuseIconPath(fusedItem);
			string iconPack = Env.play.GetFuseIconPack(fusedItem);

			Icon.Init(iconPath, iconPack, fusedItem, null);

			// The icon may have no instantiated child, and the overflow fit runs only when one
			// exists.
			if (Icon.transform.childCount > 0)
			{
				IconOffset.FindWidget(Icon.transform.GetChild(0).gameObject);
				IconOffset.Overflow();
			}

		    long power = 0;
		    int level = 0;

		    // Only support drone weapons get a per-inventory-index power and a level. Other items
		    // keep level 0, so their level block stays hidden.
		    if (fusedItem is SupportDroneWeaponRef)
		    {
		        power = Env.play.GetShownPower(fusedItem as SupportDroneWeaponRef, FuseItem.inventoryIndex);
                level = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(fusedItem, FuseItem.inventoryIndex).level;
		    }
		    else
		    {
                power = Env.play.GetShownPower(fusedItem);
		    }

		    PowerBlock.SetActive(power > 0);
			if (power > 0)
			{
				// Power is drawn in UpgradedPowerColor when the weapon at this inventory index is
				// upgraded.
				PowerLabel.label.color = !Env.play.IsWeaponUpgraded(FuseItem.id, FuseItem.inventoryIndex) ? PowerColor : UpgradedPowerColor;
				PowerLabel.nonLocalizedText = UIUtil.ToShortString(power);
			}

		    LevelBlock.SetActive(level > 0);
		    if (level > 0)
		    {
                // Level 1 uses the base color, and any higher level uses the upgraded color.
                LevelLabel.label.color = (level <= 1) ? PowerColor : UpgradedPowerColor;
                LevelLabel.nonLocalizedText = UIUtil.ToShortString(level);
            }

		    LevelBlock.transform.SetLocalY(!Stars.gameObject.activeSelf ? 95 : 54);

            Stars.SetCount(fusedItem);

			// XP for a single fused unit. The label shows this value and does not scale with the
			// count.
			_xpPerItem = Env.play.rules.GetItemFuseXp(itemForFuse, fusedItem, FuseItem.inventoryIndex);
			XpLabel.nonLocalizedText = UIUtil.ToShortString(_xpPerItem);

			SetCount(0);
		}

		public void Refresh(bool addEnabled, bool overpowered)
		{
			_addEnabled = addEnabled;
			_overpowered = overpowered;

			// Plus shows only when adding is allowed, the target is not overpowered and the count
			// is below the limit, so count 3 with max 3 hides it. The fade plate covers only
			// blocked plates with nothing selected, so a plate with a count stays visible after
			// adding becomes blocked.
			ButtonPlus.SetActive(!_overpowered && _addEnabled && FuseItem.count < _maxCount);
			ButtonMinus.SetActive(FuseItem.count > 0);
			FadePlate.SetActive((_overpowered || !_addEnabled) && FuseItem.count == 0);

			if (RootWidget != null)
			{
				// Same rule as the fade plate: a selected plate stays fully opaque.
				RootWidget.alpha = (!_overpowered && _addEnabled) || FuseItem.count != 0 ? 1f : InactiveRootWidgetAlpha;
			}
		}

		public void OnPlus()
		{
			// At the limit a press does nothing, not even a feedback animation.
			if (FuseItem.count >= _maxCount)
				return;

			// Insufficient-slot feedback takes priority over overpowered feedback, so at most one
			// of them plays.
			if (!_addEnabled && InsufficientSlotsAnimation != null)
			{
				InsufficientSlotsAnimation.Play();
			}
			else if (_overpowered && OverpoweredAnimation != null)
			{
				OverpoweredAnimation.Play();
			}

			// The count grows only when both flags allow it. The animations above are feedback for
			// a refused press.
			if (!_overpowered && _addEnabled)
			{
				SetCount(FuseItem.count + 1);
				LangUtils.InvokeEvent(_onChange, this);
				
				// Runs after onChange, so the one-time action sees the updated count.
				CheckForOneTimePlusAction();
			}
		}

		public void OnClick()
		{
			OnPlus();
		}

		public void OnMinus()
		{
			// At zero the clamp keeps the count at zero, but onChange is still raised.
			SetCount(FuseItem.count - 1);
			LangUtils.InvokeEvent(_onChange, this);
		}

		public void SetCount(long count)
		{
			// For example, count -1 becomes 0, and count 7 with max 5 becomes 5.
			FuseItem.count = count.LongClamp(0, _maxCount);

			AmountBlock.SetActive(_isCountable);
			AmountLabel.nonLocalizedText = FuseItem.count.ToString();
			AmountMaxLabel.nonLocalizedText = _maxCount.ToString();
			// Anchors are updated again so the amount widgets reflow around the new label texts.
			foreach (UIWidget widget in AmountBlock.GetComponentsInChildren<UIWidget>())
			{
				widget.UpdateAnchors();
			}

			bool plusSelectedItem = FuseItem.count > 0;
			// AddMissingComponent reuses an existing animation, so repeated calls retarget one
			// fade from the current alpha instead of stacking components. The fade goes to
			// HighlightedFrameAlpha when anything is selected and to 0 otherwise.
			UIAnimationAlpha selectedFrameAnimation = Frame.gameObject.AddMissingComponent<UIAnimationAlpha>();
			selectedFrameAnimation.Setup(Frame.alpha, plusSelectedItem ? HighlightedFrameAlpha : 0, 0f, 0.3f, Interpolators.EasingType.Linear);
			selectedFrameAnimation.ForcePlay();
		}
		
		public void SetOneTimeOnPlusEvent(Func<bool> action)
		{
			_oneTimeOnPlusAction = action;
		}
		
		private void CheckForOneTimePlusAction()
		{
			// The action is kept and retried on later plus presses until it returns true.
			if (_oneTimeOnPlusAction != null && _oneTimeOnPlusAction())
			{
				_oneTimeOnPlusAction = null;
			}
		}
	}
}
