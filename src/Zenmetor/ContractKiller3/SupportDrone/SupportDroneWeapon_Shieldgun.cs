/*
 * Drone weapon that gives a unit a shield instead of dealing damage. Init sets _damage to null and
 * uses the level's damage value as the shield amount. MakeShotToUnit spawns a shield effect with a
 * callback that sets the target's Shield to that amount. It then plays the muzzle effect if
 * allowed and resets the shared cooldown.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_Shieldgun : SupportDroneWeapon
    {
        public GameObject ShieldEffect;

        float _shieldEffect;

        public SupportDroneWeapon_Shieldgun()
        {
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );

            silenced = false;
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            _damage = null;
            _ammoProvider = new AmmoDurableProvider( int.MaxValue, false );

            _shieldEffect = lvl.damage;
        }

        public override void MakeShotToUnit( Unit target, float damageMultiplier )
        {
            DronePlayerEffect response = ( Instantiate( ShieldEffect ) as GameObject ).GetComponent<DronePlayerEffect>();
            response.transform.position = transform.position;
            response.Setup( -transform.up, target, () => 
            {
                // This assigns the shield rather than adding to it, so a later shield overwrites
                // the earlier one; _shieldEffect is read when the callback runs.
                target.destructible.Shield = _shieldEffect;
            } );

            if ( CanPlayMuzzleEffect() && muzzleEffect != null )
            {
                muzzleEffect.Play( visualPosition, transform.forward, _muzzleEffectAlpha );
            }
            base.MakeShotToUnit( target, damageMultiplier );
        }

        public override void ApplyBonusEffect( float effect )
        {
            // Scales from the level value: 20 with effect 0.25 gives 25, and repeated bonuses
            // don't compound.
            _shieldEffect = _lvlRef.damage * ( 1 + effect );
        }
    }
}
