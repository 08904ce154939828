/*
 * Drone weapon that heals a unit instead of damaging it. Init uses the level's damage value as the
 * heal amount and sets up its ammo provider. MakeShotToUnit spawns a ray effect and passes it the
 * target and a callback. The callback spawns a heal effect, heals the target and sends a
 * health-changed message. ApplyBonusEffect rescales the heal amount from the level value.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_Healgun : SupportDroneWeapon
    {
        public GameObject HealRayEffect;
        public GameObject PlayerHealEffect;

        float _healValue;

        public SupportDroneWeapon_Healgun()
        {
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );

            reloadTime = 0.0f;
            dispersion = 0.0f;
            _healValue = lvl.damage;
            silenced = false;
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            _ammoProvider = new AmmoDurableProvider( int.MaxValue, false );
        }

        public void OnViewChangeStarted( ViewType viewType )
        {
        }

        public override void MakeShotToUnit( Unit target, float damageMultiplier )
        {
            DronePlayerEffect response = ( Instantiate( HealRayEffect ) as GameObject ).GetComponent<DronePlayerEffect>();
            // Healing happens inside this callback, so _healValue is read when DronePlayerEffect
            // invokes it, not when the shot is fired; a bonus applied in between changes the
            // amount.
            response.Setup( -transform.up, target, () => 
            {
                GameObject effect = Instantiate ( PlayerHealEffect ) as GameObject;
                // For the player, the effect is placed under the protagonist's weapon transform
                // instead of the unit's own transform.
                if ( target is PlayerUnit )
                   Utils.PlaceUnder( effect, GameplayController.PlayerController.Protagonist.weaponBehaviour.weapon.transform );
                else
                   Utils.PlaceUnder( effect, target.transform );

                // Zeroing localPosition after parenting puts the effect at its parent's origin.
                effect.transform.localPosition = Vector3.zero;
                target.destructible.Heal( _healValue );
                GameMessenger.Get<MessageUnitHealthChanged>().Send( target );
                
            } );
            response.transform.position = transform.position;

            if ( CanPlayMuzzleEffect() && muzzleEffect != null )
            {
                muzzleEffect.Play( visualPosition, transform.forward, _muzzleEffectAlpha );
            }
            // Called last so that the shared cooldown timer resets.
            base.MakeShotToUnit( target, damageMultiplier );
        }

        public float GetHealValue
        {
            get
            {
                return _healValue;
            }
        }

        public override void ApplyBonusEffect( float effect )
        {
            // Computed from the level value, not the current one, so repeated bonuses don't
            // compound: damage 10 with effect 0.5 gives 15 every time.
            _healValue = _lvlRef.damage * ( 1 + effect );
        }
    }
}
