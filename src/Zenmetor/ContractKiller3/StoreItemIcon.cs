/*
 * Builds and manages the icon GameObject for a store item or a plain path, and waits for a DLC
 * asset bundle pack when one is needed. Each Init stores its source and calls RefreshIcon.
 * RefreshIcon resolves a pack id and an icon path and instantiates the icon through CreateIcon.
 * When that is not possible, it shows a weapon-type placeholder and a loading indicator and leaves
 * the component enabled. While enabled, Update checks the pack status every half second and
 * retries RefreshIcon. The onIconAvailable callback fires once an icon is in place and is then
 * cleared.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using DLC;


namespace Zenmetor.ContractKiller3
{
	public class StoreItemIcon : MonoBehaviour
	{
		const string LOADING_INDICATOR_PREFAB = "GUI/Common/Prefabs/LoadingIndicator";
		const string PUZZLE_PREFAB = "GUI/Common/Prefabs/CraftPuzzle";

		static readonly Vector3 CRAFT_PUZZLE_POS = new Vector3(145, -18, 0);

		const int OVERLAY_DEPTH = 100;

		UIElement _loadingIndicator;
		UIElement _puzzle;

		Transform _tr;
		StoreItemRef _storeItem;
		EntityRef _item;
		string _packId;
		string _iconPath;
		bool _hideCategoryOnIcon;
		System.Action<GameObject> _onIconAvailable;

		DoRarely _checkCompleteDoRarely = new DoRarely();

		public GameObject Icon { get; private set; }

		public void Init (StoreItemRef storeItem, System.Action<GameObject> onIconAvailable = null)
		{
			_storeItem = storeItem;
			_onIconAvailable = onIconAvailable;
			RefreshIcon();
		}

		/// <summary>
		/// This plain path variant does no pack check or polling. The callback runs at once only if
		/// the prefab loaded, and the component is then disabled.
		/// </summary>
		public void Init(string path, System.Action<GameObject> onIconAvailable = null)
		{
			_storeItem = null;
			CreateIcon(path);
			if (Icon != null)
			{
				onIconAvailable.InvokeEvent(Icon.gameObject);
			}
			enabled = false;
		}

		public void Init (string path, string pack, EntityRef item, System.Action<GameObject> onIconAvailable = null)
		{
			// An empty path leaves all previous state unchanged and never invokes the callback.
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			_storeItem = null;
			_item = item;
			_packId = pack;
			_iconPath = path;
			_onIconAvailable = onIconAvailable;
			RefreshIcon();
		}

		public void HideCategoryOnIcon(bool hide)
		{
			_hideCategoryOnIcon = hide;
		}

		public void ClearIcon()
		{
			if (Icon != null)
			{
				Destroy(Icon);
				Icon = null;
			}
			// Once the callback is dropped, a later successful refresh notifies no one.
			_onIconAvailable = null;
		}

		void Awake ()
		{
			_tr = transform;
		}

		void Update()
		{
			if (_checkCompleteDoRarely.DoEvery(0.5f))
			{
				// Update reruns RefreshIcon when the pack status is UpToDate or None. For None,
				// RefreshIcon still treats the pack as not ready and calls Load again.
				bool isIconExist = _storeItem != null || !string.IsNullOrEmpty(_packId);
				if (isIconExist)
				{
					var dlcPack = _storeItem == null ? _packId : _storeItem.Get_icon_pack_id();
					if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(dlcPack))
					{
						if (Env.dlc.dlc.GetPackStatus(dlcPack) == AssetBundlePack.Status.UpToDate || Env.dlc.dlc.GetPackStatus(dlcPack) == AssetBundlePack.Status.None)
						{
							RefreshIcon();
						}
					}
				}
			}
		}

		void RefreshIcon ()
		{
			// Polling starts off and is switched back on only on paths that still wait for an
			// icon. While the UI is preloading, nothing is attempted and polling stays off.
			enabled = false;

			if (ScreensManager.IsPreloadingUI)
			{
				return;
			}
		
			bool ok = true;

			var icon = _storeItem == null ? _packId : _storeItem.Get_icon_pack_id();
			if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(icon))
			{
				var stat = Env.dlc.dlc.GetPackStatus(icon);
				if (stat != AssetBundlePack.Status.UpToDate)
				{
					enabled = true;
					if (stat != AssetBundlePack.Status.Loading)
					{
						Env.dlc.dlc.Load(icon);
					}
					ok = false;
				}
			}

			if (ok)
			{
				// The path is chosen in this order: _iconPath, then the store item's small icon
				// path when a store item is set, then a craft part's icon_path if the path is
				// still empty.
				var path = _iconPath;

				if (_storeItem != null)
				{
					_item = _storeItem.item;
					path = _storeItem.Get_icon_small_path();
				}

				if (string.IsNullOrEmpty (path))
				{
					var cpr = _item as CraftPartRef;

					if (cpr != null)
					{
						path = cpr.icon_path;
					}
				}

				GameObject icon2 = !string.IsNullOrEmpty(path) ? CreateIcon (path) : null;
				// A missing path or a failed load counts as not ready: polling stays on and any
				// previous icon is destroyed.
				if (icon2 == null)
				{
					ok = false;
					enabled = true;

					if (Icon != null)
					{
						Destroy(Icon);
						Icon = null;
					}
				}
				else
				{
					// Craft part icons get their localized category name written into the icon's
					// label, unless HideCategoryOnIcon(true) was called.
					if (_item != null && _item is CraftPartRef && !_hideCategoryOnIcon)
					{
						LabelLocalization loc = icon2.GetComponentInChildren<LabelLocalization>();
						if (loc != null)
						{
							loc.nonLocalizedText = Zenmetor.Localization.Strings.GetString((_item as CraftPartRef).lid_part_category);

							if (ScreensManager.Instance != null)
							{
								loc.fontProvider = ScreensManager.Instance.FontProvider;
							}

							loc.HandleLocaleChanged(string.Empty);
						}
					}

					AddCraftPuzzleIfNeeded();
					UpdateBGColorsIfNeeded(icon2.gameObject);
				}
			}
		
			// The indicator is removed on every pass and recreated below only while the icon is
			// still not ready.
			if (_loadingIndicator != null)
			{
				_loadingIndicator.Remove();
				_loadingIndicator = null;
			}
		
			if (ok)
			{
				_onIconAvailable.InvokeEvent(Icon.gameObject);
				_onIconAvailable = null;
			}
			else
			{
				if (_storeItem != null)
				{
					_item = _storeItem.item;
				}

				// While waiting, the related weapon's type icon is shown as a placeholder.
				var weaponRef = Env.play.GetRelatedWeapon(_item);
				if (weaponRef != null)
				{
					CreateIcon(Env.play.GetWeaponTypeIconPath(weaponRef.Get_type()));
					AddCraftPuzzleIfNeeded();
				}

				_loadingIndicator = UIElement.CreateNGUI<UIElement>(LOADING_INDICATOR_PREFAB, _tr);
				_loadingIndicator.transform.SetLocalScale(0.4f);
			}
		}

		void AddCraftPuzzleIfNeeded()
		{
			if (_puzzle != null)
			{
				_puzzle.Remove();
				_puzzle = null;
			}

			// Any previous puzzle is removed first, so repeated refreshes do not stack overlays. A
			// puzzle is added for weapon parts, clan items and body skin parts, at depth 100 so
			// NGUI draws it over the icon.
			if (_item is CraftPartRef)
			{
				if (((_item as CraftPartRef).IsWeaponPart() || (_item as IClanItem) != null || (_item as CraftPartRef).IsBodySkinPart()))
				{
					_puzzle = UIElement.CreateNGUI<UIElement>(PUZZLE_PREFAB, _tr);
					UIWidget[] widgets = _puzzle.GetComponentsInChildren<UIWidget>();
					foreach (var widget in widgets)
					{
						widget.depth = OVERLAY_DEPTH;
					}
					_puzzle.transform.localPosition = CRAFT_PUZZLE_POS;
				}
			}
		}

		void UpdateBGColorsIfNeeded(GameObject icon)
		{
			SupportDroneWeaponRef droneItem = _item as SupportDroneWeaponRef;
			if (droneItem == null)
			{
				return;
			}

			UIColoredWidgetsGroup iconBG = icon.GetComponent<UIColoredWidgetsGroup>();
			if (iconBG == null)
			{
				return;
			}

			string colorString;
			// Rarity is read from the id text, checking Rare before Uncommon. Each colour is a
			// reference string with a hex fallback.
			if (_item.id.Contains("Rare"))
			{
				colorString = Env.play.reference.GetStringOrDefault("sd_weapon_rare_bg_color", "00eaff");
			}
			else if (_item.id.Contains("Uncommon"))
			{
				colorString = Env.play.reference.GetStringOrDefault("sd_weapon_uncommon_bg_color", "00e18a");
			}
			else
			{
				colorString = Env.play.reference.GetStringOrDefault("sd_weapon_common_bg_color", "dadada");
			}

			Color color = NGUIText.ParseColor(colorString);
			iconBG.SetColor(color);
		}

		GameObject CreateIcon (string path)
		{
			// Only one icon exists at a time. A failed load leaves Icon null and returns null.
			if (Icon != null)
			{
				Destroy(Icon);
				Icon = null;
			}

			Icon = Utils.LoadAndInstantiate (path);

			if (Icon != null)
			{
				Utils.PlaceUnderAndApplyLayer (Icon, _tr);
			}

			return Icon;
		}
	}
}
