/*
 * Holds a player's serializable inventory: owned and equipped weapons, armor, base unit sets, body
 * skins, a support drone with stacked drone weapons, countable items, trap counts, per-item
 * upgrade slots and four currencies. Currencies, countable items, the drone and its weapons each
 * have a long-valued field and an int-typed counterpart. The public properties and the add,
 * consume and count methods work on the long-valued side, while the int-typed fields are reached
 * only through the GetOld* accessors, ClearAllOldDroneWeapons and StackUpDroneWeapons. The weapon,
 * armor, base unit set and body skin equip methods check ownership first, so an id must be added
 * before it can be equipped. DroneState copies out the long-valued drone data and can write it
 * back later.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class InventoryData
	{
		/// <summary>
		/// Logger type for this inventory, giving the shared LoggerSingleton base its own logger
		/// name.
		/// </summary>
		public class Logger : LoggerSingleton<InventoryData.Logger>
		{
			public Logger() : base()
			{
				LoggerSingleton<InventoryData.Logger>.SetLoggerName("GlobalLogger.GameState.Inventory");
			}
		}

		[SerializeField]
		private string _equippedArmorId;

		/// <summary>
		/// Equipped weapon ids. EquipWeapon admits an id only if it is in _weapons and not already
		/// listed, so equipping through it never creates duplicates.
		/// </summary>
		[SerializeField]
		private List<string> _equippedWeaponIds = new List<string>();

		[SerializeField]
		private string _equippedBaseUnitSet;

		[SerializeField]
		private string _baseRoomSet;

		[SerializeField]
		private long _hardCurrency64;

		[SerializeField]
		private long _softCurrency64;

		[SerializeField]
		private long _thirdCurrency64;

		[SerializeField]
		private long _fourthCurrency64;

		[SerializeField]
		private int _hardCurrency;

		[SerializeField]
		private int _softCurrency;

		[SerializeField]
		private int _thirdCurrency;

		[SerializeField]
		private int _fourthCurrency;

		[SerializeField]
		private string _equippedBodySkin;

		[SerializeField]
		private SupportDroneData _supportDrone = new SupportDroneData();

		[SerializeField]
		private SupportDroneData64 _supportDrone64 = new SupportDroneData64();

		/// <summary>
		/// Holds Inventory_index values of drone weapon entries, not positions in a list. Both the
		/// long-valued list (_supportDroneWeapons64) and StackUpDroneWeapons, which works on the
		/// int-typed list, read and rewrite it.
		/// </summary>
		[SerializeField]
		private List<int> _supportDroneEquippedWeaponsIndexes = new List<int>();

		[SerializeField]
		private List<SupportDroneWeaponData> _supportDroneWeapons = new List<SupportDroneWeaponData>();

		[SerializeField]
		private List<SupportDroneWeaponData64> _supportDroneWeapons64 = new List<SupportDroneWeaponData64>();

		[SerializeField]
		private List<string> _weapons = new List<string>();

		[SerializeField]
		private List<string> _weaponUpgrades = new List<string>();

		[SerializeField]
		private List<string> _baseUnitSets = new List<string>();

		[SerializeField]
		private List<string> _baseUnitSetsUpgrades = new List<string>();

		/// <summary>
		/// Upgrade slots per item id. An item with no entry is treated as having an empty
		/// UpgradesData.
		/// </summary>
		[SerializeField]
		private Dictionary<string, UpgradesData> _upgrades = new Dictionary<string, UpgradesData>();

		[SerializeField]
		private List<string> _earlyUnlockItems = new List<string>();

		/// <summary>
		/// Countable item amounts keyed by item id. RemoveCountableItem drops a key once its amount
		/// falls to zero or below, while ClearCountable keeps keys and sets them to zero.
		/// </summary>
		[SerializeField]
		private Dictionary<string, long> _countableItems64 = new Dictionary<string, long>();

		[SerializeField]
		private Dictionary<string, int> _countableItems = new Dictionary<string, int>();

		[SerializeField]
		private List<ArmorData> _armors = new List<ArmorData>();

		[SerializeField]
		private List<string> _bodySkins = new List<string>();

		/// <summary>
		/// Trap counts keyed by TrapRef.id. Counts are clamped at zero on removal but the key
		/// stays.
		/// </summary>
		[SerializeField]
		private Dictionary<string, int> _trapCounts = new Dictionary<string, int>();

		public long SoftCurrency
		{
			get
			{
				return this._softCurrency64;
			}
			private set
			{
			}
		}

		public long HardCurrency
		{
			get
			{
				return this._hardCurrency64;
			}
			private set
			{
			}
		}

		public long ThirdCurrency
		{
			get
			{
				return this._thirdCurrency64;
			}
			private set
			{
			}
		}

		public long FourthCurrency
		{
			get
			{
				return this._fourthCurrency64;
			}
			private set
			{
			}
		}

		public InventoryData()
		{
		}

		public List<string> GetEquippedWeaponIds()
		{
			return this._equippedWeaponIds;
		}

		public List<string> GetAllWeapons()
		{
			return this._weapons;
		}

		public bool CanWeaponBeEquipped(string id)
		{
			// Succeeds only for an owned weapon that is not yet in the equipped list.
			return !this._equippedWeaponIds.Contains(id) && this.HasWeapon(id);
		}

		public void EquipWeapon(string id)
		{
			if (this.CanWeaponBeEquipped(id))
			{
				this._equippedWeaponIds.Add(id);
			}
		}

		public void UnequipWeapon(string id)
		{
			// List.Remove drops only the first match and does nothing if the id is absent.
			this._equippedWeaponIds.Remove(id);
		}

		public bool HasWeapon(string id)
		{
			return this._weapons.Contains(id);
		}

		public void AddWeapon(string id)
		{
			// No duplicate check here; CanWeaponBeAdded provides that test separately.
			this._weapons.Add(id);
		}

		public List<string> GetOldWeaponUpgrades()
		{
			return this._weaponUpgrades;
		}

		public void RemoveOldWeaponUpgrade(string id)
		{
			this._weaponUpgrades.Remove(id);
		}

		public List<string> GetAllOldUpgrades()
		{
			// Returns a new list, so adding to or removing from the result leaves both stored
			// lists unchanged.
			List<string> list = new List<string>(this._weaponUpgrades);
			list.AddRange(this._baseUnitSetsUpgrades);
			return list;
		}

		public void ClearOldUpgrades()
		{
			this._weaponUpgrades.Clear();
			this._baseUnitSetsUpgrades.Clear();
		}

		public bool CanWeaponBeAdded(string id)
		{
			return !this.HasWeapon(id);
		}

		public Dictionary<string, UpgradesData> GetAllUpgrades()
		{
			return this._upgrades;
		}

		/// <summary>
		/// When no entry exists, this returns a fresh UpgradesData that is not stored, so changes
		/// made to it are lost; ChangeUpgrade is the path that stores a new entry.
		/// </summary>
		public UpgradesData GetUpgrades(string itemId)
		{
			UpgradesData upgradesData;
			if (!this._upgrades.TryGetValue(itemId, out upgradesData))
			{
				upgradesData = new UpgradesData();
			}
			return upgradesData;
		}

		public void ClearUpgrades()
		{
			this._upgrades.Clear();
		}

		public void ClearWeaponUpgrades()
		{
			// Keeps only the upgrade entries whose key is an owned base unit set and drops every
			// other key. For example, with base unit sets {"b1"} and upgrades for "b1" and "w1",
			// only the "b1" entry remains.
			Dictionary<string, UpgradesData> dictionary = new Dictionary<string, UpgradesData>();
			foreach (string current in this._baseUnitSets)
			{
				UpgradesData value;
				if (this._upgrades.TryGetValue(current, out value))
				{
					dictionary.Add(current, value);
				}
			}
			this._upgrades.Clear();
			this._upgrades = dictionary;
		}

		public void ChangeUpgrade(string itemId, UpgradeType upgradeType, string newUpgradeId)
		{
			UpgradesData upgradesData;
			// Creates and stores the entry on first use, so later GetUpgrades calls see this
			// change.
			if (!this._upgrades.TryGetValue(itemId, out upgradesData))
			{
				upgradesData = new UpgradesData();
				this._upgrades.Add(itemId, upgradesData);
			}
			upgradesData[upgradeType] = newUpgradeId;
		}

		public bool CanBaseUnitSetBeEquipped(string id)
		{
			// Comparing with != also lets a null or empty equipped id pass, as long as the set is
			// owned.
			return this._equippedBaseUnitSet != id && this.HasUnitSet(id);
		}

		public void EquipBaseUnitSet(string id)
		{
			if (this.CanBaseUnitSetBeEquipped(id))
			{
				this._equippedBaseUnitSet = id;
			}
		}

		public void AddBaseUnitSet(string id)
		{
			this._baseUnitSets.Add(id);
		}

		public void SetAndEquipBaseUnitSet(string id)
		{
			// Clearing first leaves this id as the only owned base unit set. The equip that
			// follows is skipped if it is already equipped, and the result is the same either way.
			this._baseUnitSets.Clear();
			this.AddBaseUnitSet(id);
			this.EquipBaseUnitSet(id);
		}

		public void SetBaseRoomSet(string id)
		{
			this._baseRoomSet = id;
		}

		public List<string> GetOldBaseUpgrades()
		{
			return this._baseUnitSetsUpgrades;
		}

		public void RemoveOldBaseUpgrade(string id)
		{
			this._baseUnitSetsUpgrades.Remove(id);
		}

		public bool CanBaseUnitSetBeAdded(string id)
		{
			return !this.HasUnitSet(id);
		}

		public void AddEarlyUnlockItem(string id)
		{
			this._earlyUnlockItems.Add(id);
		}

		public bool CanBeEarlyUnlockItemAdded(string id)
		{
			return !this.HasEarlyUnlockItem(id);
		}

		public int GetTrapCount(TrapRef trapRef)
		{
			// TryGetValue sets result to 0 when the id has no entry, so unknown traps report zero.
			int result = 0;
			this._trapCounts.TryGetValue(trapRef.id, out result);
			return result;
		}

		public void AddTrap(TrapRef trapRef, int count)
		{
			if (this._trapCounts.ContainsKey(trapRef.id))
			{
				this._trapCounts[trapRef.id] += count;
			}
			else
			{
				this._trapCounts[trapRef.id] = count;
			}
		}

		public void RemoveTrap(TrapRef trapRef, int count)
		{
			// Removing an unknown trap id does nothing. An existing count that would go negative
			// is clamped to zero, for example 3 minus 5 gives 0.
			if (this._trapCounts.ContainsKey(trapRef.id))
			{
				this._trapCounts[trapRef.id] -= count;
				if (this._trapCounts[trapRef.id] < 0)
				{
					this._trapCounts[trapRef.id] = 0;
				}
			}
		}

		public void ClearCountable()
		{
			// The keys are copied first so the loop assigns values without enumerating the
			// dictionary it changes. Keys stay in place with a value of zero.
			List<string> list = new List<string>(this._countableItems64.Keys);
			foreach (string current in list)
			{
				this._countableItems64[current] = 0L;
			}
		}

		public void AddCountableItem(CountableItemType itemType, long amount)
		{
			// Maps the enum to its string id and forwards to the string overload.
			string id = CountableItem.id(itemType);
			this.AddCountableItem(id, amount);
		}

		public void AddCountableItem(string id, long amount = 1)
		{
			// Adds to an existing amount or creates the entry. There is no overflow cap here,
			// unlike the currency adders.
			if (this._countableItems64.ContainsKey(id))
			{
				this._countableItems64[id] = this._countableItems64[id] + amount;
			}
			else
			{
				this._countableItems64.Add(id, amount);
			}
		}

		public void RemoveCountableItem(string id, long amount)
		{
			if (this._countableItems64.ContainsKey(id))
			{
				// Subtracting down to zero or below removes the key, so GetCountableItemCount then
				// reports 0. Unknown ids are ignored.
				this._countableItems64[id] = this._countableItems64[id] - amount;
				if (this._countableItems64[id] <= 0L)
				{
					this._countableItems64.Remove(id);
				}
			}
		}

		public void RemoveEquippedArmor()
		{
			// If no armor is equipped, no stored armor matches the id and nothing changes.
			this.RemoveArmor(this._equippedArmorId);
		}

		public void RemoveArmor(string id)
		{
			ArmorData armor = this.GetArmor(id);
			if (armor != null)
			{
				this._armors.Remove(armor);
				// Clears the equipped id when the removed armor was the one equipped, so it never
				// points at armor the player no longer holds.
				if (id == this._equippedArmorId)
				{
					this._equippedArmorId = string.Empty;
				}
			}
		}

		public void AddArmor(ArmorData data)
		{
			// If armor with this id is already owned, that stored object is Reset and the passed
			// data is not stored; otherwise the passed object itself is added.
			ArmorData armor = this.GetArmor(data.Id);
			if (armor != null)
			{
				armor.Reset();
			}
			else
			{
				this._armors.Add(data);
			}
		}

		public void ClearCurrency()
		{
			this._softCurrency64 = 0L;
			this._hardCurrency64 = 0L;
			this._thirdCurrency64 = 0L;
			this._fourthCurrency64 = 0L;
		}

		public void AddSoftCurrency(long amount)
		{
			// The sum is computed as a long. If adding a positive amount wraps past long.MaxValue,
			// the wrapped sum is smaller than the old balance and is capped at long.MaxValue.
			// For example, long.MaxValue + 1 wraps to long.MinValue and is capped back to
			// long.MaxValue. Negative balances and sums are kept as they are.
			this._softCurrency64 = (amount > 0L && this._softCurrency64 + amount < this._softCurrency64) ? long.MaxValue : this._softCurrency64 + amount;
		}

		public void AddHardCurrency(long amount)
		{
			// Same overflow cap as AddSoftCurrency: a positive amount whose sum wraps below the
			// old balance yields long.MaxValue.
			this._hardCurrency64 = (amount > 0L && this._hardCurrency64 + amount < this._hardCurrency64) ? long.MaxValue : this._hardCurrency64 + amount;
		}

		public void AddThirdCurrency(long amount)
		{
			this._thirdCurrency64 = (amount > 0L && this._thirdCurrency64 + amount < this._thirdCurrency64) ? long.MaxValue : this._thirdCurrency64 + amount;
		}

		public void AddFourthCurrency(long amount)
		{
			this._fourthCurrency64 = (amount > 0L && this._fourthCurrency64 + amount < this._fourthCurrency64) ? long.MaxValue : this._fourthCurrency64 + amount;
		}

		public void ConsumeThirdCurrency(long amount)
		{
			// Plain subtraction with no floor or underflow cap; the balance can go negative.
			this._thirdCurrency64 -= amount;
		}

		public void ConsumeFourthCurrency(long amount)
		{
			this._fourthCurrency64 -= amount;
		}

		public void ConsumeSoftCurrency(long amount)
		{
			this._softCurrency64 -= amount;
		}

		public void ConsumeHardCurrency(long amount)
		{
			this._hardCurrency64 -= amount;
		}

		public int GetOldCurrency(CountableItemType type)
		{
			// Reads only the int-typed currency fields. Types other than the four currencies
			// return 0.
			switch (type)
			{
			case CountableItemType.hc:
				return this._hardCurrency;
			case CountableItemType.fc:
				return this._fourthCurrency;
			case CountableItemType.sc:
				return this._softCurrency;
			case CountableItemType.tc:
				return this._thirdCurrency;
			default:
				return 0;
			}
		}

		public void Set64bitCurrency(CountableItemType type, long value)
		{
			// Writes only the long-valued field. Types other than the four currencies are ignored.
			switch (type)
			{
			case CountableItemType.hc:
				this._hardCurrency64 = value;
				break;
			case CountableItemType.fc:
				this._fourthCurrency64 = value;
				break;
			case CountableItemType.sc:
				this._softCurrency64 = value;
				break;
			case CountableItemType.tc:
				this._thirdCurrency64 = value;
				break;
			}
		}

		public long GetCountableItemCount(string id)
		{
			long result;
			return (!this._countableItems64.TryGetValue(id, out result)) ? 0L : result;
		}

		public Dictionary<string, int> GetOldCountableItems()
		{
			return this._countableItems;
		}

		public ArmorData GetArmor(string id)
		{
			// Linear search; returns null when no armor has this id, which HasArmor and
			// RemoveArmor rely on.
			return this._armors.Find((ArmorData a) => a.Id == id);
		}

		public ArmorData GetEquippedArmor()
		{
			return this.GetArmor(this._equippedArmorId);
		}

		public bool HasItem(string id)
		{
			// Passes index 0 for the drone weapon check.
			return this.HasItem(id, 0);
		}

		public bool HasItem(string id, int inventoryIndex)
		{
			// The drone weapon clause makes two independent checks: some stack has this id, and
			// some stack has this inventory index. They need not be the same entry.
			return this.HasArmor(id) || this.HasWeapon(id) || this.HasBodySkin(id) || this.HasUnitSet(id) || this.HasEarlyUnlockItem(id) || this.HasSupportDrone(id) || (this.HasSupportDroneWeaponsWithId(id) && this.HasSupportDroneWeapon(inventoryIndex));
		}

		public bool HasUpgrade(string itemId, string upgradeId)
		{
			return this.GetUpgrades(itemId).ContainsValue(upgradeId);
		}

		public bool IsItemEquipped(string id)
		{
			return this.IsItemEquipped(id, 0);
		}

		public bool IsItemEquipped(string id, int inventoryIndex)
		{
			// A support drone counts as equipped whenever it is owned, because HasSupportDrone
			// only compares the stored drone id.
			return this._equippedArmorId == id || this._equippedWeaponIds.Contains(id) || this.HasSupportDrone(id) || (this.HasSupportDroneWeaponsWithId(id) && this.IsSupportDroneWeaponEquipped(inventoryIndex));
		}

		public bool CanArmorBeEquipped(string id)
		{
			return this.HasArmor(id);
		}

		public void EquipArmor(string id)
		{
			// Unlike the other equip methods, this does not reject armor that is already equipped;
			// setting the same id again changes nothing.
			if (this.CanArmorBeEquipped(id))
			{
				this._equippedArmorId = id;
			}
		}

		public void RemoveAllCountableItemsOfType<T>(IReference reference) where T : EntityRef
		{
			// Removes the countable entries for every id the reference reports for type T, whether
			// or not the player holds them.
			List<string> allIds = reference.GetAllIds<T>();
			foreach (string current in allIds)
			{
				this._countableItems64.Remove(current);
			}
		}

		public Dictionary<T, long> GetAllCountableItemsOfType<T>(IReference reference, Func<T, bool> condition) where T : EntityRef
		{
			Dictionary<T, long> dictionary = new Dictionary<T, long>();
			foreach (KeyValuePair<string, long> current in this._countableItems64)
			{
				// Each key is looked up as an EntityRef and kept only if it is a T. A null
				// condition accepts every T; otherwise entries failing it are skipped.
				T t = reference.Get<EntityRef>(current.Key) as T;
				if (t != null)
				{
					if (condition != null && !condition(t))
					{
						continue;
					}
					dictionary.Add(t, current.Value);
				}
			}
			return dictionary;
		}

		public void ConsumeItem(string id, long count)
		{
			// The compound assignment reads the indexer first, which throws KeyNotFoundException
			// for an id with no entry. Unlike RemoveCountableItem, the entry stays even at zero or
			// below.
			this._countableItems64[id] -= count;
		}

		public void ClearWeapons()
		{
			this._equippedWeaponIds.Clear();
			this._weapons.Clear();
			// Also drops upgrade entries for anything that is not an owned base unit set, as
			// ClearWeaponUpgrades keeps only those.
			this.ClearWeaponUpgrades();
		}

		public string GetBaseRoomSet()
		{
			return this._baseRoomSet;
		}

		public string GetEquippedBaseUnitSet()
		{
			return this._equippedBaseUnitSet;
		}

		public void Clear()
		{
			// Resets the long-valued data, equipment, skins, drone data and upgrades. The
			// int-typed currencies and countable items and the _weaponUpgrades and
			// _baseUnitSetsUpgrades lists are left as they are.
			this._equippedWeaponIds.Clear();
			this._weapons.Clear();
			this._baseRoomSet = string.Empty;
			this._baseUnitSets.Clear();
			this._hardCurrency64 = 0L;
			this._softCurrency64 = 0L;
			this._thirdCurrency64 = 0L;
			this._fourthCurrency64 = 0L;
			this._countableItems64.Clear();
			this._armors.Clear();
			this._equippedArmorId = string.Empty;
			this._equippedBaseUnitSet = string.Empty;
			this._earlyUnlockItems.Clear();
			this._trapCounts.Clear();
			this.ClearAllSupportDroneData();
			this.ClearBodySkins();
			this.ClearUpgrades();
		}

		private int CompareArmorData(ArmorData x, ArmorData y)
		{
			// string.CompareTo is culture-sensitive, so the armor order follows the current
			// culture's rules.
			return x.Id.CompareTo(y.Id);
		}

		public bool HasUnitSet(string id)
		{
			return this._baseUnitSets.Contains(id);
		}

		private bool HasEarlyUnlockItem(string id)
		{
			return this._earlyUnlockItems.Contains(id);
		}

		public bool HasArmor(string id)
		{
			return this.GetArmor(id) != null;
		}

		public bool HasAnySupportDrone()
		{
			// A drone is owned when its id is neither null nor empty.
			return !string.IsNullOrEmpty(this._supportDrone64.Id);
		}

		public bool HasSupportDrone(string id)
		{
			return this.HasAnySupportDrone() && this._supportDrone64.Id == id;
		}

		public long GetSupportDroneXp()
		{
			return this._supportDrone64.Xp;
		}

		public void SetSupportDroneXp(long xp)
		{
			this._supportDrone64.Xp = xp;
		}

		public void SetSupportDrone(string id)
		{
			// Replaces the drone object outright with the data built by the constructor from this
			// id.
			this._supportDrone64 = new SupportDroneData64(id);
		}

		public SupportDroneData64 GetSupportDrone()
		{
			return this._supportDrone64;
		}

		public SupportDroneData GetOldSupportDrone()
		{
			return this._supportDrone;
		}

		public void SetSupportDroneData(SupportDroneData64 newDrone)
		{
			this._supportDrone64 = newDrone;
		}

		public List<SupportDroneWeaponData64> GetSupportDroneWeapons()
		{
			return this._supportDroneWeapons64;
		}

		public List<SupportDroneWeaponData> GetOldSupportDroneWeapons()
		{
			return this._supportDroneWeapons;
		}

		public List<int> GetEquippedSupportDroneWeaponsIndexes()
		{
			return this._supportDroneEquippedWeaponsIndexes;
		}

		public void UnequipAllSupportDroneWeapons()
		{
			this._supportDroneEquippedWeaponsIndexes.Clear();
		}

		public void ClearAllDroneWeapons()
		{
			this._supportDroneWeapons64.Clear();
		}

		public void ClearAllOldDroneWeapons()
		{
			this._supportDroneWeapons.Clear();
		}

		public void ClearAllSupportDroneData()
		{
			// Clears the long-valued drone, the equipped indexes and the long-valued weapon list;
			// the int-typed drone fields are not touched.
			this._supportDrone64.Clear();
			this.UnequipAllSupportDroneWeapons();
			this.ClearAllDroneWeapons();
		}

		private SupportDroneWeaponData64 GetSupportDroneWeapon(int inventoryIndex)
		{
			// Matches by Inventory_index, not by list position, and returns null when no entry has
			// that index.
			return this._supportDroneWeapons64.Find((SupportDroneWeaponData64 w) => w.Inventory_index == inventoryIndex);
		}

		public int AddSupportDroneWeapon(string id)
		{
			return this.AddSupportDroneWeapon(id, 0L);
		}

		private int AddSupportDroneWeapon(string id, long xp)
		{
			// Entries stack by the pair of id and xp: a matching pair only has its Count raised by
			// one, and its existing index is returned.
			for (int i = 0; i < this._supportDroneWeapons64.Count; i++)
			{
				SupportDroneWeaponData64 supportDroneWeaponData = this._supportDroneWeapons64[i];
				if (supportDroneWeaponData.Id.Equals(id) && supportDroneWeaponData.Xp == xp)
				{
					supportDroneWeaponData.Count += 1L;
					return supportDroneWeaponData.Inventory_index;
				}
			}
			// A new entry takes the last entry's index plus one, or 0 for an empty list. For
			// example, entries with indexes 0, 1 and 4 give the new entry index 5, because only
			// the last entry is read.
			int num = 0;
			if (this._supportDroneWeapons64.Count > 0)
			{
				num = this._supportDroneWeapons64[this._supportDroneWeapons64.Count - 1].Inventory_index + 1;
			}
			this._supportDroneWeapons64.Add(new SupportDroneWeaponData64(id, num)
			{
				Xp = xp
			});
			return num;
		}

		public void RemoveSupportDroneWeapon(int inventoryIndex)
		{
			this.RemoveSupportDroneWeapon(inventoryIndex, 1L);
		}

		public void RemoveSupportDroneWeapon(int inventoryIndex, long removeCount)
		{
			SupportDroneWeaponData64 supportDroneWeapon = this.GetSupportDroneWeapon(inventoryIndex);
			// Decrements the stack count. When it becomes zero, the index is unequipped first so
			// no equipped index is left pointing at a removed entry.
			supportDroneWeapon.Count -= removeCount;
			if (supportDroneWeapon.Count == 0L)
			{
				this.UnequipSupportDroneWeapon(supportDroneWeapon.Inventory_index);
				this._supportDroneWeapons64.Remove(supportDroneWeapon);
			}
		}

		public long GetSupportDroneWeaponXp(int inventoryIndex)
		{
			SupportDroneWeaponData64 supportDroneWeapon = this.GetSupportDroneWeapon(inventoryIndex);
			return supportDroneWeapon.Xp;
		}

		public string GetSupportDroneWeaponId(int inventoryIndex)
		{
			SupportDroneWeaponData64 supportDroneWeapon = this.GetSupportDroneWeapon(inventoryIndex);
			// Returns null for an index with no entry.
			return (supportDroneWeapon != null) ? supportDroneWeapon.Id : null;
		}

		public long GetSupportDroneWeaponCount(int inventoryIndex)
		{
			SupportDroneWeaponData64 supportDroneWeapon = this.GetSupportDroneWeapon(inventoryIndex);
			return (supportDroneWeapon != null) ? supportDroneWeapon.Count : 0L;
		}

		public bool HasSupportDroneWeaponsWithId(string id)
		{
			return this._supportDroneWeapons64.Find((SupportDroneWeaponData64 w) => w.Id == id) != null;
		}

		public bool HasSupportDroneWeapon(int inventoryIndex)
		{
			return this.GetSupportDroneWeapon(inventoryIndex) != null;
		}

		public int SetSupportDroneWeaponXp(int inventoryIndex, long xp)
		{
			SupportDroneWeaponData64 supportDroneWeapon = this.GetSupportDroneWeapon(inventoryIndex);
			// Changing xp moves one unit out of its stack and re-adds it under the new xp, where
			// it can merge into an existing stack with that id and xp. If the index was equipped,
			// the old index is unequipped and the returned index is equipped. For example, a stack
			// of 3 at index 2 with xp 0, set to xp 50, leaves a stack of 2 at index 2 and adds one
			// at a new index.
			bool flag = this.IsSupportDroneWeaponEquipped(inventoryIndex);
			if (flag)
			{
				this.UnequipSupportDroneWeapon(inventoryIndex);
			}
			this.RemoveSupportDroneWeapon(inventoryIndex);
			// The entry object is still held after removal, so its Id can be read here even if the
			// stack count reached zero.
			int num = this.AddSupportDroneWeapon(supportDroneWeapon.Id, xp);
			if (flag)
			{
				this.EquipSupportDroneWeapon(num);
			}
			return num;
		}

		public bool CanSupportDroneWeaponBeEquipped(int inventoryIndex)
		{
			return !this.IsSupportDroneWeaponEquipped(inventoryIndex) && this.HasSupportDroneWeapon(inventoryIndex);
		}

		public bool IsSupportDroneWeaponEquipped(int inventoryIndex)
		{
			return this._supportDroneEquippedWeaponsIndexes.Contains(inventoryIndex);
		}

		public void EquipSupportDroneWeapon(int inventoryIndex)
		{
			// Adding only when absent keeps the equipped index list free of duplicates.
			if (!this.IsSupportDroneWeaponEquipped(inventoryIndex))
			{
				this._supportDroneEquippedWeaponsIndexes.Add(inventoryIndex);
			}
		}

		public void UnequipSupportDroneWeapon(int inventoryIndex)
		{
			if (this.IsSupportDroneWeaponEquipped(inventoryIndex))
			{
				this._supportDroneEquippedWeaponsIndexes.Remove(inventoryIndex);
			}
		}

		public void SortById()
		{
			// List<string>.Sort uses the default culture-aware comparer. Drone weapons and body
			// skins are not sorted.
			this._equippedWeaponIds.Sort();
			this._weapons.Sort();
			this._baseUnitSets.Sort();
			this._armors.Sort(new Comparison<ArmorData>(this.CompareArmorData));
		}

		public void StackUpDroneWeapons()
		{
			// Merges entries of the int-typed drone weapon list that share id and xp, renumbers
			// them from 0, and remaps the equipped indexes. First the entries whose index is
			// equipped are collected, so their new index can be found after merging.
			Dictionary<string, Dictionary<int, SupportDroneWeaponData>> dictionary = new Dictionary<string, Dictionary<int, SupportDroneWeaponData>>();
			List<SupportDroneWeaponData> list = new List<SupportDroneWeaponData>();
			foreach (int current in this._supportDroneEquippedWeaponsIndexes)
			{
				foreach (SupportDroneWeaponData current2 in this._supportDroneWeapons)
				{
					if (current2.Inventory_index == current)
					{
						list.Add(current2);
					}
				}
			}
			List<SupportDroneWeaponData> list2 = new List<SupportDroneWeaponData>(this._supportDroneWeapons);
			foreach (SupportDroneWeaponData current3 in list2)
			{
				Dictionary<int, SupportDroneWeaponData> dictionary2 = null;
				SupportDroneWeaponData supportDroneWeaponData = null;
				if (!dictionary.TryGetValue(current3.Id, out dictionary2))
				{
					dictionary2 = new Dictionary<int, SupportDroneWeaponData>();
					dictionary.Add(current3.Id, dictionary2);
				}
				if (!dictionary2.TryGetValue(current3.Xp, out supportDroneWeaponData))
				{
					// Each group starts as a copy of its first entry with Count reset to 0, then
					// every entry in the group adds its Count. The stored entries become these
					// copies rather than the original objects.
					supportDroneWeaponData = new SupportDroneWeaponData(current3);
					supportDroneWeaponData.Count = 0;
					dictionary2.Add(current3.Xp, supportDroneWeaponData);
				}
				supportDroneWeaponData.Count += current3.Count;
			}
			list2.Clear();
			int num = 0;
			// New indexes are handed out consecutively in the order the dictionaries enumerate.
			// For example, A/xp0 count 1, A/xp0 count 2 and B/xp5 count 1 become two entries,
			// A/xp0 count 3 and B/xp5 count 1, with indexes 0 and 1.
			foreach (KeyValuePair<string, Dictionary<int, SupportDroneWeaponData>> current4 in dictionary)
			{
				foreach (KeyValuePair<int, SupportDroneWeaponData> current5 in current4.Value)
				{
					list2.Add(current5.Value);
					current5.Value.Inventory_index = num++;
				}
			}
			List<int> list3 = new List<int>();
			foreach (SupportDroneWeaponData current6 in list)
			{
				// Each equipped entry is mapped through its id and xp to the merged entry's new
				// index, so equipped indexes stay valid after renumbering.
				list3.Add(dictionary[current6.Id][current6.Xp].Inventory_index);
			}
			this._supportDroneWeapons = list2;
			this._supportDroneEquippedWeaponsIndexes = list3;
		}

		public InventoryData.DroneState GetDroneState()
		{
			return InventoryData.DroneState.CreateFrom(this);
		}

		public void ApplyDroneState(InventoryData.DroneState droneState)
		{
			droneState.ApplyTo(this);
		}

		public bool HasAnyOfBodySkins(IList<string> skinIds)
		{
			// An empty list of skin ids counts as a match and returns true.
			if (skinIds.Count == 0)
			{
				return true;
			}
			// Building a set makes each lookup constant time, instead of scanning the skin list
			// for every requested id.
			HashSet<string> hashSet = new HashSet<string>(this._bodySkins);
			foreach (string current in skinIds)
			{
				if (hashSet.Contains(current))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasBodySkin(string id)
		{
			return this._bodySkins.Contains(id);
		}

		public bool CanBodySkinBeEquipped(string id)
		{
			// string.Equals handles a null equipped skin, so an owned skin can be equipped when
			// nothing is equipped yet.
			return !string.Equals(this._equippedBodySkin, id) && this.HasBodySkin(id);
		}

		public void EquipBodySkin(string id)
		{
			if (this.CanBodySkinBeEquipped(id))
			{
				this._equippedBodySkin = id;
			}
		}

		public string GetEquippedBodySkin()
		{
			return this._equippedBodySkin;
		}

		public bool CanBodySkinBeAdded(string id)
		{
			return !this.HasBodySkin(id);
		}

		public void AddBodySkin(string id)
		{
			this._bodySkins.Add(id);
		}

		public void ClearBodySkins()
		{
			this._bodySkins.Clear();
			// Clears the equipped skin too, so it never refers to a skin no longer owned.
			this._equippedBodySkin = string.Empty;
		}

		/// <summary>
		/// Holds a copy of the long-valued drone, its weapon entries and the equipped indexes, so
		/// drone changes can be rolled back with ApplyTo.
		/// </summary>
		public class DroneState
		{
			private SupportDroneData64 _supportDrone;

			private List<int> _supportDroneEquippedWeaponsIndexes;

			private List<SupportDroneWeaponData64> _supportDroneWeapons;

			public DroneState()
			{
			}

			public static InventoryData.DroneState CreateFrom(InventoryData inventory)
			{
				InventoryData.DroneState droneState = new InventoryData.DroneState();
				// Clones the drone and each weapon entry and copies the index list into new list
				// instances, so later adds or removes on the inventory's lists leave the
				// snapshot's lists unchanged.
				droneState._supportDrone = inventory.GetSupportDrone().Clone();
				droneState._supportDroneEquippedWeaponsIndexes = new List<int>(inventory.GetEquippedSupportDroneWeaponsIndexes());
				droneState._supportDroneWeapons = new List<SupportDroneWeaponData64>();
				foreach (SupportDroneWeaponData64 current in inventory.GetSupportDroneWeapons())
				{
					droneState._supportDroneWeapons.Add(current.Clone());
				}
				return droneState;
			}

			public void ApplyTo(InventoryData inventory)
			{
				// Writes clones and new lists back into the inventory rather than the snapshot's
				// own objects, so the same snapshot can be applied more than once.
				inventory._supportDrone64 = this._supportDrone.Clone();
				inventory._supportDroneEquippedWeaponsIndexes = new List<int>(this._supportDroneEquippedWeaponsIndexes);
				inventory._supportDroneWeapons64 = new List<SupportDroneWeaponData64>();
				foreach (SupportDroneWeaponData64 current in this._supportDroneWeapons)
				{
					inventory._supportDroneWeapons64.Add(current.Clone());
				}
			}
		}
	}
}
