/*
 * Wraps a player weapon's reference record and the list of upgrades the player owns, and serves
 * the weapon's values to the game and the upgrade screen. Upgradable parameters go through
 * GetValue, which passes every owned upgrade into a blank sum record and falls back to
 * GetBaseValue when the sum ends with no levels; other values are read straight from the
 * reference. The upgrade-screen members read the reference's upgrade tree through GetRefs and
 * compare it with the owned list to find the current tier and the power each step adds. Buy hands
 * the purchase to the play environment and, for a purchase that completes at once, adds the
 * upgrade to the owned list, so GetValue and Tier see it on their next read. GetMaxValueForType
 * makes the same base-or-upgraded choice across every reference weapon of one type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A player weapon with the upgrades the player owns: its reference and template values, with
	/// each upgraded parameter (damage, clip, fire rate, reload, charges, overheat) taken from the
	/// deepest owned upgrade of that parameter (an upgrade holds the new value, not an increment).
	/// It also serves the upgrade screen: the upgrade tree, its store items and their purchase.
	/// </summary>
	public class PlayerWeaponDescriptor : IParameterInfoProvider, IUpgradableParameterInfoProvider
	{
		/// <summary>
		/// The reference record that every unupgraded value and the upgrade tree are read from.
		/// </summary>
		readonly PlayerWeaponRef _ref;
		/// <summary>
		/// Owned upgrades. GetValue, Tier and the counts read this list, and Buy adds to it.
		/// </summary>
		readonly List<WeaponUpgradeRef> _upgrades;

		/// <summary>
		/// The owned upgrades list is kept, not copied: buying an upgrade adds to it.
		/// </summary>
		public PlayerWeaponDescriptor(string weaponId, List<WeaponUpgradeRef> upgrades)
		{
			_ref = Env.play.reference.Get<PlayerWeaponRef>(weaponId);
			// With no list given, the descriptor owns a private empty one, so later purchases
			// reach no caller's list.
			_upgrades = upgrades ?? new List<WeaponUpgradeRef>();
		}

		#region Weapon values

		public PlayerWeaponRef WeaponRef
		{
			get { return _ref; }
		}

		public string id
		{
			get { return _ref.id; }
		}

		public string lid
		{
			get { return _ref.lid; }
		}

		public WeaponType type
		{
			get { return _ref.Get_type(); }
		}

		public FireType fire_type
		{
			get { return _ref.Get_fire_type(); }
		}

		public bool silenced
		{
			get { return _ref.silenced; }
		}

		public bool is_stun
		{
			get { return _ref.is_stun; }
		}

		public float damage_value
		{
			// Each upgradable value goes through GetValue, so the owned upgrades are summed again
			// on every read.
			get { return (float)GetValue(UpgradeType.weapon_parameter_damage); }
		}

		public int clip_size
		{
			// The cast to int truncates, so a value of 12.9 gives a clip of 12.
			get { return (int)GetValue(UpgradeType.weapon_parameter_clip_size); }
		}

		public float fire_rate
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_fire_rate); }
		}

		public float reload_time
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_reload_time); }
		}

		public float charges_per_second
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_charges_per_second); }
		}

		public int max_charges
		{
			get { return (int)GetValue(UpgradeType.weapon_parameter_max_charges); }
		}

		public float overheat_time
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_overheat_time); }
		}

		public float cooling_time
		{
			// Cooling time comes from the reference and is never upgraded, unlike overheat time.
			get { return _ref.Get_cooling_time(); }
		}

		public float human_multiplier
		{
			get { return _ref.human_multiplier; }
		}

		public float turrets_multiplier
		{
			get { return _ref.turrets_multiplier; }
		}

		public float explosives_multiplier
		{
			get { return _ref.explosives_multiplier; }
		}

		public float crit_chance
		{
			get { return _ref.Get_crit_chance(); }
		}

		public float crit_damage_multiplier
		{
			get { return _ref.Get_crit_damage_multiplier(); }
		}

		public float crit_cooldown
		{
			get { return _ref.Get_crit_cooldown(); }
		}

		public float headshot_damage_multiplier
		{
			get { return _ref.Get_headshot_damage_multiplier(); }
		}

		public float crosshair_wander
		{
			get { return _ref.Get_crosshair_wander(); }
		}

		public float damage_delta
		{
			get { return _ref.Get_damage_delta(); }
		}

		public int bullets_per_shot
		{
			get { return _ref.Get_bullets_per_shot(); }
		}

		public int bullets_in_burst
		{
			get { return _ref.Get_bullets_in_burst(); }
		}

		public float bullet_speed
		{
			get { return _ref.Get_bullet_speed(); }
		}

		public float delay_before_start_shooting
		{
			get { return _ref.Get_delay_before_start_shooting(); }
		}

		public float timeBeforeReloadOnScope
		{
			get { return _ref.Get_timeBeforeReloadOnScope(); }
		}

		public bool have_scope
		{
			get { return _ref.Get_have_scope(); }
		}

		public float zooming_fov
		{
			get { return _ref.Get_zooming_fov(); }
		}

		public float zooming_fov_max
		{
			get { return _ref.Get_zooming_fov_max(); }
		}

		public float fake_zooming_fov_min_multiplier
		{
			get { return _ref.Get_fake_zooming_fov_min_multiplier(); }
		}

		public float fake_zooming_fov_max_multiplier
		{
			get { return _ref.Get_fake_zooming_fov_max_multiplier(); }
		}

		public string prefab_third_view
		{
			get { return _ref.prefab_third_view; }
		}

		public string prefab_silencer
		{
			get { return _ref.Get_prefab_silencer(); }
		}

		public string prefab_slider
		{
			get { return _ref.Get_prefab_slider(); }
		}

		public string icon_hud
		{
			get { return _ref.icon_hud; }
		}

		public string hud_scope
		{
			get { return _ref.hud_scope; }
		}

		public string shoot_sound_id
		{
			get { return _ref.Get_shoot_sound_id(); }
		}

		public string silenced_shoot_sound_id
		{
			get { return _ref.Get_silenced_shoot_sound_id(); }
		}

		public string reload_sound_id
		{
			get { return _ref.Get_reload_sound_id(); }
		}

		/// <summary>
		/// Spread and recoil from the hip.
		/// </summary>
		public AccuracyDataSet accuracy_data_set_hip
		{
			get
			{
				// A new set is built on each read, so a caller that changes it leaves the
				// reference's values as they were.
				return new AccuracyDataSet
				{
					dispersion = _ref.Get_dispersion(),
					maxDispersion = _ref.Get_maxDispersion(),
					dispersion_inc_by_shot = _ref.Get_dispersion_inc_by_shot(),
					dispersion_inc_by_moving = _ref.Get_dispersion_inc_by_moving(),
					dispersion_dec_per_sec = _ref.Get_dispersion_dec_per_sec(),
					recoil_vertical = _ref.Get_recoil_vertical(),
					recoil_vertical_max = _ref.Get_recoil_vertical_max(),
					recoil_horizontal = _ref.Get_recoil_horizontal(),
					recoil_horizontal_max = _ref.Get_recoil_horizontal_max(),
					recoil_dec_per_sec = _ref.Get_recoil_dec_per_sec()
				};
			}
		}

		/// <summary>
		/// Spread and recoil through the scope.
		/// </summary>
		public AccuracyDataSet accuracy_data_set_zoom
		{
			get
			{
				return new AccuracyDataSet
				{
					dispersion = _ref.Get_zoom_dispersion(),
					maxDispersion = _ref.Get_zoom_maxDispersion(),
					dispersion_inc_by_shot = _ref.Get_zoom_dispersion_inc_by_shot(),
					dispersion_inc_by_moving = _ref.Get_zoom_dispersion_inc_by_moving(),
					dispersion_dec_per_sec = _ref.Get_zoom_dispersion_dec_per_sec(),
					recoil_vertical = _ref.Get_zoom_recoil_vertical(),
					recoil_vertical_max = _ref.Get_zoom_recoil_vertical_max(),
					recoil_horizontal = _ref.Get_zoom_recoil_horizontal(),
					recoil_horizontal_max = _ref.Get_zoom_recoil_horizontal_max(),
					recoil_dec_per_sec = _ref.Get_zoom_recoil_dec_per_sec()
				};
			}
		}

		public int GetUpgradesCount()
		{
			return _upgrades.Count;
		}

		public int GetUpgradesCount(UpgradeType parameter_type)
		{
			// Counts only the owned upgrades whose parameter matches; the overload above counts
			// every owned upgrade.
			return _upgrades.Count(u => u.parameter_id == parameter_type);
		}

		/// <summary>
		/// The best value the parameter reaches among the weapons of the type, fully upgraded; the
		/// scale of the parameter bars.
		/// </summary>
		public static double GetMaxValueForType(UpgradeType parameter_type, WeaponType weaponType)
		{
			// Starting at 0 means a negative value never lowers the scale, and a type with no
			// weapons gives 0.
			double max = 0;
			foreach (PlayerWeaponRef weapon in Env.play.reference.GetAll<PlayerWeaponRef>())
			{
				if (weapon.Get_type() != weaponType)
					continue;

				double value = GetBaseValue(weapon, parameter_type);
				WeaponUpgradeRef upgraded = weapon.GetSumUpgradeForParameterId(parameter_type);
				// A weapon with a base of 10 whose upgrade sum reaches 18 counts as 18, and one
				// with a base of 14 and no upgrade levels counts as 14, so the scale is 18.
				if (upgraded.parent_levels_count > 0)
					value = upgraded.parameter_value;
				max = System.Math.Max(max, value);
			}
			return max;
		}

		#endregion

		#region IParameterInfoProvider

		/// <summary>
		/// The value of the deepest owned upgrade of the parameter, or the weapon's own value.
		/// </summary>
		public double GetValue(UpgradeType parameter_type)
		{
			// A blank sum for this parameter that starts at zero levels. Every owned upgrade is
			// handed to Add whatever its parameter, and the level count it ends with decides
			// below.
			var sum = new WeaponUpgradeRef();
			sum.parameter_id = parameter_type;
			sum.parent_levels_count = 0;
			foreach (WeaponUpgradeRef upgrade in _upgrades)
				sum.Add(upgrade);

			// A sum still at zero levels falls back to the reference's own value, which is 0 for a
			// parameter that GetBaseValue does not list.
			return sum.parent_levels_count > 0 ? sum.parameter_value : GetBaseValue(_ref, parameter_type);
		}

		/// <summary>
		/// A clip of 0 never runs out, and an overheat time of 0 never overheats.
		/// </summary>
		public bool IsInfinityParameter(UpgradeType parameter_type)
		{
			switch (parameter_type)
			{
				case UpgradeType.weapon_parameter_clip_size:
				case UpgradeType.weapon_parameter_overheat_time:
					// A negative value also counts as infinite, not only 0.
					return GetValue(parameter_type) <= 0;
				default:
					return false;
			}
		}

		public string GetLocalizedName(UpgradeType parameter_type)
		{
			var parameter = Env.play.reference.Get<WeaponParameterRef>(parameter_type.ToString());
			// A parameter with no reference entry gets empty text rather than a lookup.
			return parameter == null ? string.Empty : Strings.GetString(parameter.lid);
		}

		public string GetTitleLocalizedName(UpgradeType parameter_type)
		{
			return GetLocalizedName(parameter_type);
		}

		#endregion

		#region IUpgradableParameterInfoProvider

		public string Id
		{
			get { return _ref.id; }
		}

		public IUpgradableRef Ref
		{
			get { return _ref; }
		}

		/// <summary>
		/// The tier being upgraded: the lowest tier with an upgrade not owned yet (the last tier
		/// once all are owned).
		/// </summary>
		public float Tier
		{
			get
			{
				// An entry that is not a WeaponUpgradeRef becomes null in this lookup and is
				// treated as not owned, unless the owned list holds a null entry.
				var missing = GetRefs().FindAll(u => !_upgrades.Contains(u as WeaponUpgradeRef));
				if (missing.Count > 0)
					return missing.Min(u => u.tier);
				var all = GetRefs();
				// When every upgrade is owned this gives the highest tier; a weapon with no
				// upgrades is tier 1.
				return all.Count > 0 ? all.Max(u => u.tier) : 1;
			}
		}

		public int UpgradeTier
		{
			// The cast truncates a fractional tier, so 2.5 becomes 2.
			get { return (int)Tier; }
		}

		public BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Store; }
		}

		public string GetLocalizedName()
		{
			return Strings.GetString(_ref.lid);
		}

		public string GetCategoryName()
		{
			return Strings.GetString(Env.play.GetWeaponTypeLid(type));
		}

		public string GetUpgradeScreenName()
		{
			return Strings.GetString("LID_UPGRADE");
		}

		public string GetUpgradeScreenTitle()
		{
			return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
		}

		public string GetPowerName()
		{
			return Strings.GetString("LID_WEAPON_POWER");
		}

		public string GetTierName()
		{
			return Strings.GetStringFormat("LID_TIER", UpgradeTier);
		}

		public string GetUpgradeParameterShortName(UpgradeType parameter_type)
		{
			// Every occurrence of the prefix is removed, not only a leading one.
			return parameter_type.ToString().Replace(WeaponParameter.IdPrefix, string.Empty);
		}

		public string GetUpgradeIconPath()
		{
			return _ref.icon_upgrades;
		}

		public void ModifyUpgradeIcon(GameObject go)
		{
		}

		public UpgradeRef GetParent(UpgradeRef upgradeRef)
		{
			// Only the first parent counts, and a first parent that is not an UpgradeRef gives
			// null.
			return upgradeRef.Parents.Count > 0 ? upgradeRef.Parents[0] as UpgradeRef : null;
		}

		/// <summary>
		/// The power the step adds over its parent.
		/// </summary>
		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			// A step with a power of 150 under a parent of 100 adds 50; a step with no parent adds
			// its whole power.
			long power = upgrade.power;
			UpgradeRef parent = GetParent(upgrade);
			if (parent != null)
				power -= parent.power;
			return power;
		}

		/// <summary>
		/// The weapon's upgrades, in their order.
		/// </summary>
		public List<UpgradeRef> GetRefs()
		{
			// A fresh list is built on each call, and Cast throws if an entry is not an
			// UpgradeRef.
			return _ref.upgrades.Cast<UpgradeRef>().ToList();
		}

		public UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier()
		{
			// Takes the first upgrade whose tier equals the truncated current tier, and returns
			// null when that tier has none.
			UpgradeRef upgrade = GetRefs().Find(r => r.tier == UpgradeTier);
			return upgrade != null ? upgrade.GetUpgradeRequirements() : null;
		}

		public StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef)
		{
			return Env.play.rules.GetStoreItemForWeaponUpgrade(_ref, upgradeRef as WeaponUpgradeRef);
		}

		public WatchdogItem GetWatchdogItem(string upgradeId)
		{
			// The upgrade is looked up by its id and no store item is passed; the id built below
			// depends only on the weapon and the upgrade.
			return GetWatchdogItem(null, Env.play.reference.Get<WeaponUpgradeRef>(upgradeId));
		}

		public WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return Env.watchdog.GetItem(GetWatchdogItemId(sItem, upgradeRef));
		}

		/// <summary>
		/// A weapon upgrade waits under "weapon;upgrade".
		/// </summary>
		public string GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return Env.play.rules.GetWatchdogItemIdForWeaponUpgrade(_ref, upgradeRef);
		}

		/// <summary>
		/// An upgrade without a timer, or paid in hard currency, is the weapon's at once; a timed one
		/// comes when its time is up.
		/// </summary>
		public void Buy(UpgradeRef upgrade, StoreItemRef sItem, CountableItemType currency, long price, bool withConversion, System.Action finishBuyProcedure)
		{
			var weaponUpgrade = upgrade as WeaponUpgradeRef;
			// The purchase itself goes through the play environment first, and the owned list is
			// updated after that call returns.
			Env.play.BuyWeaponUpgrade(_ref, weaponUpgrade, sItem, currency, price, withConversion, finishBuyProcedure);
			// The Contains check keeps a repeated call from adding the same upgrade twice.
			// GetValue and Tier read this same list, so the new values show on their next read.
			if ((sItem.Get_timer() <= 0f || currency == CountableItemType.hc) && weaponUpgrade != null && !_upgrades.Contains(weaponUpgrade))
				_upgrades.Add(weaponUpgrade);
		}

		#endregion

		static double GetBaseValue(PlayerWeaponRef weapon, UpgradeType parameter_type)
		{
			// Unupgraded values straight from a reference weapon; a parameter not listed here has
			// a base of 0.
			switch (parameter_type)
			{
				case UpgradeType.weapon_parameter_damage: return weapon.damage_value;
				case UpgradeType.weapon_parameter_clip_size: return weapon.Get_clip_size();
				case UpgradeType.weapon_parameter_fire_rate: return weapon.Get_fire_rate();
				case UpgradeType.weapon_parameter_reload_time: return weapon.Get_reload_time();
				case UpgradeType.weapon_parameter_damage_per_charge: return weapon.damage_per_charge;
				case UpgradeType.weapon_parameter_charges_per_second: return weapon.Get_charges_per_second();
				case UpgradeType.weapon_parameter_max_charges: return weapon.Get_max_charges();
				case UpgradeType.weapon_parameter_overheat_time: return weapon.Get_overheat_time();
				default: return 0;
			}
		}
	}
}
