/*
 * Manages the player's throwable consumables: it builds one sticky grenade, one knife and one LAW
 * rocket weapon, tracks which one is selected, and shows a ballistic trajectory for grenades. Each
 * room change resets the selection, takes the room's unit list and refreshes the consumable icons.
 * While a weapon is selected, each unit's plate is updated every frame with whether that weapon
 * can hit it. StartUsing selects a weapon, and Throw or HideCurrent then finish with a reset to
 * default targeting.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PlayerUsableWeaponController : MonoBehaviour, MessagePlayerChangedRoom.ISubscriber

	{
		private const string TRAJECTORY_MOUNT_NAME = "TrajectoryMount";
		private const string TRAJECTORY_PREFAB_NAME = "BallisticTrajectoryOrientedLine";

		private StickyGrenadeWeapon _sticky;
		private KnifeWeapon _knife;
		private LawRocketWeapon _lawRocket;
		
		private List<Unit> _units;
		private List<CountableItemType> _availableUsableTypes = new List<CountableItemType>();
		private PlayerUnit _player;

		private ThrowableWeapon _currentThrowableWeapon;
		private BallisticTrajectory _trajectory;
		private Transform _trajectoryMountPointTransform;

		private ThrowableWeaponSounds _throwableSounds;
		
		#region Creation/Destruction

		public static PlayerUsableWeaponController Create(GameObject holder, PlayerUnit player)
		{				
			PlayerUsableWeaponController controller = holder.AddComponent<PlayerUsableWeaponController>();
			// Awake has already run inside AddComponent by this point, so _player is first used in
			// Start.
			controller._player = player;
			return controller;
		}	


		private void Awake()
		{
			SubscribeToEvents();
			// Stays hidden until StartUsing selects a grenade.
			_trajectory = BallisticTrajectory.Load(TRAJECTORY_PREFAB_NAME);
			_trajectory.Hide();
		}

		private void Start()
		{
			_throwableSounds = new ThrowableWeaponSounds();
			_throwableSounds.Init();
			InitWeapons(_player);
			// The trajectory starts from this point, found under the player's spine transform.
			_trajectoryMountPointTransform = _player.animationBehaviour.spineTransform.FindChild(TRAJECTORY_MOUNT_NAME);
		}

		private void OnDestroy()
		{
			UnsubscribeFromEvents();
			_trajectoryMountPointTransform = null;
			_trajectory = null;

			if (_throwableSounds != null)
			{
				_throwableSounds.Release();
				_throwableSounds = null;
			}
		}

		#endregion

		public void Update()
		{
			// Nothing is updated until the first room change supplies units.
			if (_units == null)
				return;
			UpdateUnitPlates();
			UpdateTrajectory();
		}

		public void SwitchToDefaultTargeting() //Сброс на поведение дефолтного оружия
		{
			_currentThrowableWeapon = null;
			if (_units != null)
			{
				foreach (var unit in _units)
				{
					// Clears the Knife part of every unit's plate.
					GameMessenger.Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Knife, false, unit);
				}
			}

			if (_trajectory != null)
				_trajectory.Hide();
		}

		private void InitWeapons(Unit player) //Создаются объекты оружия для будущего использования
		{
			GameObject container = new GameObject("usableWeapons");

			_sticky = container.AddComponent<StickyGrenadeWeapon>();
			// Each weapon gets its reference entry by item id, the player, and the shared
			// throwable sounds that Start creates just before this call.
			_sticky.Init(((IReference)Env.play.reference).Get<StickyGrenadeWeaponRef>(CountableItem.id(CountableItemType.sticky_grenade)), player, _throwableSounds);

			_knife = container.AddComponent<KnifeWeapon>();
			_knife.Init(((IReference)Env.play.reference).Get<KnifeWeaponRef>(CountableItem.id(CountableItemType.knife)), player, _throwableSounds);

			_lawRocket = container.AddComponent<LawRocketWeapon>();
			_lawRocket.Init(((IReference)Env.play.reference).Get<LawRocketWeaponRef>(CountableItem.id(CountableItemType.law_rocket)), player, _throwableSounds);
			HideAllConsumablesIcon();
		}

		private void HideAllConsumablesIcon()
		{
			// Hides icon slots 0 and 1.
			for (int i = 0; i < 2; i++)
				GameMessenger.Get<MessageConsumableIconHide>().Send(i);
		}

		public ThrowableWeapon GetPlayerWeapon(CountableItemType inputType)
		{
			switch (inputType)
			{
				case CountableItemType.sticky_grenade:
					return _sticky;
				case CountableItemType.law_rocket:
					return _lawRocket;
				case CountableItemType.knife:
					return _knife;
			}

			// Any other type gives null. StartUsing calls Prepare on the result, so only these
			// three types may be passed to it.
			return null;
		}

		public ThrowableWeapon GetCurrentWeapon()
		{
			return _currentThrowableWeapon;
		}

		private void UpdateUnitPlates()
		{
			if (_currentThrowableWeapon == null)
				return;

			foreach (var enemyUnit in _units)
			{
				bool canUse = _currentThrowableWeapon.CanBeAttacked(enemyUnit);
				_currentThrowableWeapon.SendMessageUnitPlatePart(canUse, enemyUnit);
			}
		}

		private void UpdateTrajectory()
		{
			if (!_trajectory.IsActive())
				return;

			// Uses the mount point as the start and the camera's forward direction scaled by 20 as
			// the second argument.
			_trajectory.UpdateTrajectory(_trajectoryMountPointTransform.position, Camera.main.transform.forward* 20);
		}

		private void SubscribeToEvents()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		private void UnsubscribeFromEvents()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		#region IMessageSubscriber

		public void OnPlayerChangedRoom(Room newRoom) //Начинается новая комната, на старте комнаты всё сбрасывается до дефолта и берется новый список юнитов
		{
			SwitchToDefaultTargeting();
			_units = newRoom.UnitController.Units;
			HideAllConsumablesIcon();
			_availableUsableTypes = newRoom.GetAvailableConsumables().ToList();

			// Slot i shows the i-th available consumable, so the icon slots follow the order the
			// room returns.
			for (int i = 0; i < _availableUsableTypes.Count; i++)
				GameMessenger.Get<MessageConsumableIconShow>().Send(i, _availableUsableTypes[i]);
		}

		#endregion

		#region Script visible API
		public void StartUsing(CountableItemType inputType, Action onPrepareComplete) //Когда начинаем использования, в первую очередь вызывается данная функция
		{			
			// Tells Prepare whether nothing was selected since the last reset.
			bool firstWeapon = _currentThrowableWeapon == null;
			_currentThrowableWeapon = GetPlayerWeapon(inputType);
			_currentThrowableWeapon.Prepare(onPrepareComplete, firstWeapon);
			if (_currentThrowableWeapon is GrenadeWeapon)
				_trajectory.Show();
			else
				_trajectory.Hide();
		}

		public float GetCurrentWeaponRange()
		{
			// Needs a weapon already selected by StartUsing.
			return _currentThrowableWeapon.Range;
		}

		public void HideCurrent(Action onComplete) //Используется когда нужно сбросить оружие, если например выбран marked_for_death а враги перешли на уровень травмы
		{
			_currentThrowableWeapon.Hide(onComplete);
			SwitchToDefaultTargeting();
		}

		public void Throw(Vector3 direction, Unit target, Action onComplete) //Метод для того чтобы начать бросать, всё подготовлено
		{			
			_currentThrowableWeapon.Throw(direction, target, onComplete);
			// The item is consumed as soon as the throw is started, and then the selection is
			// reset.
			GameplayController.ConsumeItem(_currentThrowableWeapon.Id);
			SwitchToDefaultTargeting();
		}
		#endregion

	}
}
