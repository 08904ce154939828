using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The player's weapons as the game plays and shows them: a descriptor (the weapon with its
	/// upgrades) of each weapon the game state holds. Init builds them from a game state; a weapon
	/// that is added or upgraded gets a new descriptor.
	/// </summary>
	public class Player : Service, MessageWeaponUpgradeBought.ISubscriber
	{
		private readonly Dictionary<string, PlayerWeaponDescriptor> _weapons = new Dictionary<string, PlayerWeaponDescriptor>();
		private IReference _reference;
		private GameState _gameState;

		/// <summary>
		/// Takes the weapons of the game state.
		/// </summary>
		public void Init(IReference reference, GameState gameState)
		{
			_reference = reference;
			_gameState = gameState;
			_weapons.Clear();
			foreach (string weaponId in gameState.Inventory.GetAllWeapons())
			{
				AddWeapon(reference, reference.Get<WeaponRef>(weaponId));
			}
		}

		/// <summary>
		/// Forgets the weapons and the game state, until the next Init.
		/// </summary>
		public void Restart()
		{
			_weapons.Clear();
			_reference = null;
			_gameState = null;
		}

		/// <summary>
		/// Makes the weapon's descriptor, with the upgrades the game state holds for it (none
		/// before Init). Replaces the weapon's former descriptor; a null weapon is ignored.
		/// </summary>
		public void AddWeapon(IReference reference, WeaponRef weaponRef)
		{
			if (weaponRef == null)
			{
				return;
			}

			UpgradesData upgrades = _gameState == null ? null : _gameState.Inventory.GetUpgrades(weaponRef.id);
			List<WeaponUpgradeRef> upgradeRefs = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, upgrades);
			_weapons[weaponRef.id] = new PlayerWeaponDescriptor(weaponRef.id, upgradeRefs);
		}

		public void ClearWeapons()
		{
			_weapons.Clear();
		}

		/// <summary>
		/// The weapon's descriptor; null when the player has no such weapon.
		/// </summary>
		public PlayerWeaponDescriptor GetWeapon(string weaponId)
		{
			PlayerWeaponDescriptor weapon;
			return weaponId != null && _weapons.TryGetValue(weaponId, out weapon) ? weapon : null;
		}

		#region Service

		public override void StartUp()
		{
			base.StartUp();
			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
		}

		public override void ShutDown()
		{
			GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
			Restart();
			base.ShutDown();
		}

		#endregion

		#region MessageWeaponUpgradeBought.ISubscriber

		public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upgrade)
		{
			// Only weapons the player holds have a descriptor to renew.
			if (weaponRef != null && _reference != null && _weapons.ContainsKey(weaponRef.id))
			{
				AddWeapon(_reference, weaponRef);
			}
		}

		#endregion
	}
}
