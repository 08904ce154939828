/*
 * Player-side drone minigun that fires through the inherited weapon logic and spins its barrels
 * briefly after each shot. Init turns the ref's rpm into a shot interval and sets the burst size,
 * a small dispersion and the level damage. MakeShotToTarget resets the cooldown through the base
 * class, fires along target minus firing position and starts a half-second barrel spin that Update
 * counts down.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_Minigun_Player : SupportDroneWeapon
    {
        public GameObject Barrels;

        float _timeToRotate = 0.0f;

        public SupportDroneWeapon_Minigun_Player()
        {
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );

            shotInterval = Utils.GetShotInterval( weapon.rpm );
            bulletsInBurst = weapon.bullets_per_burst;
            reloadTime = 0.0f;
            dispersion = 0.01f;
            silenced = false;
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            _damage = new DamageDescription(lvl.damage);
            _ammoProvider = new AmmoDurableProvider( int.MaxValue, false );
        }

        public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
        {
            _timeToRotate = 0.5f;
            base.MakeShotToTarget( target, damageMultiplier );
            // The direction is target minus firingPosition and is not normalized.
            base.MakeShot( target - firingPosition, damageMultiplier );
        }

        public override float GetMinTargetingAngleCos()
        {
            // A cosine of 0.999 is about 2.6 degrees, so the drone fires only when it is almost
            // facing the target.
            return 0.999f;
        }

        protected override void Update()
        {
            base.Update();

            if ( _timeToRotate > 0 )
            {
                // Spins at 720 degrees per second about the barrels' own up axis; at 60 fps that
                // is 12 degrees per frame.
                Barrels.transform.rotation *= Quaternion.AngleAxis( 720 * Time.deltaTime, Vector3.up );
                // Clamping at 0 stops the spin when the 0.5 s run out; each shot resets the time
                // to 0.5, so sustained fire keeps the barrels turning.
                _timeToRotate = Mathf.Clamp( _timeToRotate - Time.deltaTime, 0, _timeToRotate );
            }
        }

        public override void ApplyBonusEffect( float effect )
        {
            // Rebuilt from the level value, so a new bonus replaces the previous one instead of
            // stacking.
            _damage = new DamageDescription( _lvlRef.damage * ( 1 + effect ) );
        }
    }
}
