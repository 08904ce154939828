/*
 * Moves the player's weapon between first- and third-person views and runs the weapon-change
 * sequence in each view. In third person, setting weapon asks the base animation layer for the
 * change action and watches an animator parameter. When that parameter fires, ChangeWeapon swaps
 * the weapon and raises weaponChangeMomentEvent, and the end of the next tagged transition raises
 * weaponChangedEvent. In first person, the swap moment arrives through a messenger message that
 * this object both sends and receives, and FinishAppearingWeaponAnimation raises
 * weaponChangedEvent. _oldWeapon holds the previous weapon for both events.
 */
using System;
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using Zenmetor.Actor;
using Zenmetor.UnityExtension;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Поведение оружия игрока. Оружие может быть в двух состояниях FirstPerson и ThirdPerson,
	/// в зависимости от состояния происходит отображение.
	/// </summary>
	public class PlayerWeaponBehaviour : CharacterWeaponBehaviour, MessagePlayerWeaponSwitchMomentOccured.ISubscriber	
	{
		public enum WeaponViewState
		{
			FirstPerson,
			ThirdPerson
		}

		public FirstPersonBehaviour firstPersonBehaviour
		{
			get;
			private set;
		}

		public override event Action<IWeapon, IWeapon> weaponChangedEvent;
		public event Action<IWeapon, IWeapon> weaponChangeMomentEvent;

		public WeaponViewState ViewState { get; private set; }

		/// <summary>
		/// Base-layer action value that starts the change animation; 0 means no action is
		/// requested.
		/// </summary>
		private const int CHANGE_WEAPON_ACTION_ID = 2;
		private static int CHANGE_WEAPON_START_TAG_ID = Animator.StringToHash("change_weapon_start");
		private static int CHANGE_WEAPON_PARAM_ID = Animator.StringToHash("weaponChanged");
		
		private AnimationBehaviour	_animationBehaviour;		
		private IWeapon _oldWeapon;
		/// <summary>
		/// Set once the change_weapon_start transition has begun, so CheckLayerTransitionTagEnd
		/// reacts only to transitions that come after it.
		/// </summary>
		private Boolean _startSwitching;
		/// <summary>
		/// Set at the first-person swap moment and cleared when the appear animation finishes.
		/// </summary>
		private bool _waitFirstPersonEndSwitching;

		public override void Cleanup()
		{
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Unsubscribe(this);
			firstPersonBehaviour.Cleanup();

			base.Cleanup();
		}	                 

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			// Calls after the first one do nothing.
			if (!isInitialized)
			{
				// The view starts in third person and changes only through the Reattach methods.
				ViewState = (WeaponViewState.ThirdPerson);
				
				base.Init(actor);
				
				//Точка крепления оружия в правой руке
				AnimationBehaviour animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
				_rightHandMount = Utils.FindChildTransform(animationBehaviour.rightHandTransform,"weaponHandPos");			
				
				//Подготавливаем поведение оружия в режиме первого лица.
				firstPersonBehaviour = new FirstPersonBehaviour();
				firstPersonBehaviour.Init();			
				
				_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
				GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Subscribe(this);
				AddToUpdateQue();
			}
		}

		public void OnShotOccured()
		{
			if(ViewState == WeaponViewState.FirstPerson)
			{
				firstPersonBehaviour.PlayShootAnim();
			}
		}

		public override IWeapon weapon
		{
			set 
			{
				if (_oldWeapon != null)
				 (_oldWeapon as PlayerWeapon).ShotOccured -= OnShotOccured;

				// The getter is read before base.weapon is assigned, so _oldWeapon becomes the
				// weapon being replaced.
				_oldWeapon = weapon;
				base.weapon = value;
				
				// The casts here expect every weapon set on this behaviour to be a PlayerWeapon.
				if (weapon != null)
					(weapon as PlayerWeapon).ShotOccured += OnShotOccured;

				if (weapon != null)
					GameMessenger.Get<MessageAccuracyDataSetChanged>().Send((weapon as PlayerWeapon).Accuracy);

				if (ViewState == WeaponViewState.ThirdPerson)
				{
					// These hooks detect when the change animation starts and ends.
					_animationBehaviour.baseLayerTransitionTagEventStart += CheckLayerTransitionTagStart;
					_animationBehaviour.baseLayerTransitionTagEventEnd += CheckLayerTransitionTagEnd;			
					
					_animationBehaviour.BaseLayerAction = CHANGE_WEAPON_ACTION_ID;
					_startSwitching = false;
					// When the animator parameter changes, OnChangeMomentOccured does the actual
					// swap.
					_animationBehaviour.AddParameterWatch(CHANGE_WEAPON_PARAM_ID, OnChangeMomentOccured);
				}
				else
				{				
					// In first person the watch is stopped, so the swap moment has to come through
					// the messenger instead.
					_animationBehaviour.StopParameterWatch(CHANGE_WEAPON_PARAM_ID);
				}			
			}			
		}

		public void OnPlayerWeaponSwitchMomentOccured()
		{
			if (ViewState == WeaponViewState.FirstPerson)
			{
				// Hides the previous weapon by moving it to the Invisible layer.
				Utils.SetObjectLayer(((object)_oldWeapon as PlayerWeapon).gameObject, LayerMask.NameToLayer("Invisible"));
				
				//Отправка события момента смены оружие (одноручка-двуручка)
				if (weaponChangeMomentEvent != null)
				{
					weaponChangeMomentEvent(weapon, _oldWeapon);
				}
				
				_waitFirstPersonEndSwitching = true;
			}
		}


		/// <summary>
		/// Вызывается в конце анимации из FirstPerson поведения.
		/// </summary>
		public void FinishAppearingWeaponAnimation()
		{
			if (ViewState == WeaponViewState.FirstPerson)
			{
				// Only a change whose swap moment was seen raises weaponChangedEvent; other appear
				// animations are ignored.
				if (_waitFirstPersonEndSwitching)				
				{
					//Отправка события смены оружия
					if (weaponChangedEvent != null)
						weaponChangedEvent(weapon, _oldWeapon);
					
					_waitFirstPersonEndSwitching = false;
					_oldWeapon = null;
				}
			}
		}

		/// <summary>
		/// Перетягивает оружие из первого лица, в третье.
		/// </summary>
		public void ReattachWeaponToThirdPerson()
		{			
			// With no weapon, nothing moves and the view stays as it was.
			if (weapon != null)
			{
				// Перетягиваем оружие на 3е лицо
				Utils.PlaceUnder((weapon as PlayerWeapon).gameObject, _rightHandMount);
				Utils.SetObjectLayer((weapon as PlayerWeapon).gameObject, LayerMask.NameToLayer("Ally"));

				ViewState = WeaponViewState.ThirdPerson;
			}
		}

		/// <summary>
		/// Перетягивает оружие из третьего лица, в первое.
		/// </summary>
		public void ReattachWeaponToFirstPerson()
		{
			// Expects weapon to be set.
			PlayerWeapon pw = (weapon as PlayerWeapon);
			// Перетягиваем оружие на 1е лицо
			Utils.PlaceUnder(pw.gameObject, firstPersonBehaviour.WeaponAttachment);
			Utils.SetObjectLayer(pw.gameObject, LayerMask.NameToLayer("Ally"));
			
			pw.Show();
			ViewState = WeaponViewState.FirstPerson;
		}
		
		protected override void ChangeWeapon()
		{			
			base.ChangeWeapon();

			//Отправка события момента смены оружие (одноручка-двуручка)
			if (weaponChangeMomentEvent != null)
				weaponChangeMomentEvent(weapon, _oldWeapon);

			// This message returns to this object's own OnPlayerWeaponSwitchMomentOccured, which
			// acts only in first person.
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		}
		
		public void InstantChangeWeapon()
		{
			// Skips the animation: the weapon is mounted at once and both events are raised back
			// to back with the same weapon pair.
			MountWeaponsAfterChange();
		
			//Отправка события смены оружие (одноручка-двуручка)
			if (weaponChangeMomentEvent != null)
				weaponChangeMomentEvent(weapon, _oldWeapon);
			
			//Отправка события смены оружия
			if (weaponChangedEvent != null)
				weaponChangedEvent(weapon, _oldWeapon);
		}
		
		public void ChangeToConsumable()
		{
			// null marks a change to a consumable; ChangeToWeapon sends the current weapon
			// instead.
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(null);
		}

		public void ChangeToWeapon()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(weapon as PlayerWeapon);
		}
		
		/// <summary>
		/// Основной метод обновления поведения оружия.
		/// </summary>
		public override void Update()
		{			
			base.Update();						
			
			//Обновляем поведение оружия в режиме первого лица.
			firstPersonBehaviour.Update();
		}

		#region Watchers
		private void CheckLayerTransitionTagStart(int tagID)
		{
			if (tagID == CHANGE_WEAPON_START_TAG_ID)
			{	
				_startSwitching = true;
				// Clears the action request once the change animation has started.
				if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
				{
					_animationBehaviour.BaseLayerAction = 0;
				}
			}
		}

		private void CheckLayerTransitionTagEnd(int tagID)
		{
			// The first transition with another tag that ends after the start marks the end of the
			// change animation.
			if ((tagID != CHANGE_WEAPON_START_TAG_ID) && _startSwitching)
			{			
				_startSwitching = false;		
				
				// Removes itself so that a later transition doesn't raise the event again.
				_animationBehaviour.baseLayerTransitionTagEventEnd -= CheckLayerTransitionTagEnd;
				if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
				{
					_animationBehaviour.BaseLayerAction = 0;
				}
			

				if (weaponChangedEvent != null)
				{					
					weaponChangedEvent(weapon, _oldWeapon);
				}
			}
		}
		
		private void OnChangeMomentOccured()
		{
			ChangeWeapon();
		}		
		
		public void AbortWeaponChange()
		{
			// Stopping the watch keeps ChangeWeapon from running, and the base-layer action is
			// reset to none.
			_animationBehaviour.StopParameterWatch(CHANGE_WEAPON_PARAM_ID);
			_animationBehaviour.BaseLayerAction = 0;
		}
		#endregion Watchers
	}
}
