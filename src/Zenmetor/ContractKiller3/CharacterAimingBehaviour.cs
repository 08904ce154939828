/*
 * Aiming base built on the looking behaviour. On the first Init it subscribes WeaponChanged to the
 * actor's weapon-change event. If a weapon is already held, it replays that weapon with a null old
 * weapon so subclasses see the starting weapon. AimingStateChanged passes aiming flips to
 * listeners together with the actor.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class CharacterAimingBehaviour : Zenmetor.CharacterActor.LookingBehaviour
    {
        public abstract bool isAimed { get; }

        public event Action<bool, Zenmetor.Actor.Actor> aimingStateChangedEvent;

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            // This guard stops a repeated Init from subscribing WeaponChanged a second time.
            if (!isInitialized)
            {
                base.Init(actor);

                // The actor must implement IActorWeapon, or this cast throws.
                var weaponBehaviour = ((Zenmetor.Actor.IActorWeapon)actor).weaponBehaviour;
                weaponBehaviour.weaponChangedEvent += WeaponChanged;
                if (weaponBehaviour.weapon != null)
                {
                    WeaponChanged(weaponBehaviour.weapon, null);
                }
            }
        }

        protected abstract void WeaponChanged(Zenmetor.Destructible.IWeapon newWeapon, Zenmetor.Destructible.IWeapon oldWeapon);

        protected void AimingStateChanged(bool aiming)
        {
            if (aimingStateChangedEvent != null)
                aimingStateChangedEvent(aiming, actor);
        }
    }
}
