/*
 * Player drone rocket launcher that throws a rocket toward a target point. When the rocket raises
 * its reached-destination event, it deals explosive damage to every actor within the explosion
 * radius. Init sets the level damage and reads the radius from the weapon ref. MakeShotToTarget
 * resets the cooldown, then spawns the projectile at the firing dummy and throws it.
 * ProjectileCollided gets the owner's SupportDrone component to query its units controller, so the
 * owner must be a GameObject carrying that component.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_RocketLauncher_Player : SupportDroneWeapon
    {
        /// <summary>
        /// Starts at 2 and is replaced by the ref's explosion_radius in Init.
        /// </summary>
        float _damageRadius = 2.0f;
        float _timeToLive = 10.0f;
        float _projectileVelocity = 20f;

        const string _projectilePrefab = "Assets/AssetBundles/Throwables/LawRocket.prefab";
        const string _explosionSoundId = "exx_1";

        public SupportDroneWeapon_RocketLauncher_Player()
        {
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );

            reloadTime = 0.0f;
            dispersion = 0.0f;
            silenced = false;
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            _damage = new DamageDescription( lvl.damage );
            _ammoProvider = new AmmoDurableProvider( int.MaxValue, false );
            // Replaces the quality-based probability set above, so hit effects always play.
            playHitEffectProbability = 1.0f;
            _damageRadius = weapon.explosion_radius;
        }

        private void MakeShotWithVelocity( Vector3 dir, float velocity )
        {
            OccureShot();
            if ( CanPlayMuzzleEffect() && muzzleEffect != null )
            {
                muzzleEffect.Play( visualPosition, dir.normalized, 1.0f );
            }
               
            ThrowableObject t = ThrowableObject.Create( _projectilePrefab );
            t.ReachedDestinationEvent += ProjectileCollided;
            t.AttachTo( _firingDummy, Vector3.zero, Quaternion.identity );
            t.Detach();
            t.Throw( dir, null, velocity, _timeToLive );
        }

        private void ProjectileCollided( ThrowableObject throwable )
        {
            // The drone is looked up on every explosion rather than being cached.
            SupportDrone drone = (owner as GameObject).GetComponent<SupportDrone>();
            if (_hitSound != null)
            {
                _hitSound.Play( throwable.transform.position );
            }

            // Each actor in range gets its own explosive damage centered on the rocket, with its
            // own destructible as the last argument; with a radius of 2, an actor 2.5 away is not
            // hit.
            drone.unitsController.GetActorsInRadius( throwable.transform.position, _damageRadius ).ForEach( un => 
            { 
                un.destructible.ReceiveDamage( this, 
                    new ExplosiveDamageDescription( _damage.damage,
                                        _damage.human_multiplier,
                                        _damage.turrets_multiplier,
                                        _damage.explosives_multiplier,
                                        _damage.cover_damage, false, throwable.transform.position ), un.destructible );                       
            } );
        }

        public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
        {
            base.MakeShotToTarget( target, damageMultiplier );
            MakeShotWithVelocity( target - firingPosition, _projectileVelocity );
        }

        public override float GetMinTargetingAngleCos()
        {
            // A cosine of 0.999 is about 2.6 degrees, narrower than the enemy launcher's 0.99.
            return 0.999f;
        }

        public override void ApplyBonusEffect( float effect )
        {
            // Rebuilt from the level damage so bonuses don't stack, using the same single-argument
            // DamageDescription as Init.
            _damage = new DamageDescription( _lvlRef.damage * ( 1 + effect ) );
        }
    }
}
