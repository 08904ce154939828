/*
 * Enemy drone rocket launcher that throws a rocket toward a target point. When the projectile
 * raises its reached-destination event, it damages the protagonist. MakeShotToTarget resets the
 * shared cooldown, then MakeShotWithVelocity spawns the rocket at the firing dummy and throws it.
 * ProjectileCollided plays the hit sound and builds explosive damage from the stored
 * DamageDescription at the projectile's position. The damage goes only to the player, wherever the
 * rocket lands.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_RocketLauncher_Enemy : SupportDroneWeapon
    {
        PlayerUnit _player = null;
        /// <summary>
        /// Lifetime in seconds passed to Throw, alongside the speed of 20.
        /// </summary>
        float _timeToLive = 10.0f;
        float _projectileVelocity = 20f;

        const string _projectilePrefab = "Assets/AssetBundles/Throwables/LawRocket.prefab";
        const string _explosionSoundId = "exx_1";

        public SupportDroneWeapon_RocketLauncher_Enemy()
        {
        }

        /// <summary>
        /// Read from the weapon ref, so it is valid only after Init.
        /// </summary>
        public float AimDuration {
            get {
                return _ref.rocket_aim_duration;
            }
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );

            reloadTime = 0.0f;
            dispersion = 0.0f;
            silenced = false;
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            float _coverMultiplier = weapon.rocket_cover_damage_multiplier;
            // Cover damage is the ref's multiplier times the level damage: a multiplier of 0.5 and
            // damage of 40 give 20.
            _damage = new DamageDescription( lvl.damage, 1.0f, 1.0f, 1.0f, _coverMultiplier * lvl.damage, false );
            _ammoProvider = new AmmoDurableProvider( int.MaxValue, false );
            // Replaces the quality-based probability set above, so hit effects always play.
            playHitEffectProbability = 1.0f;
        }

        private void MakeShotWithVelocity( Vector3 dir, float velocity )
        {
            OccureShot();
            if ( CanPlayMuzzleEffect() && muzzleEffect != null )
            {
                muzzleEffect.Play( visualPosition, dir.normalized, 1.0f );
            }
               
            ThrowableObject t = ThrowableObject.Create( _projectilePrefab );
            // Each shot creates a new projectile and subscribes to it, so every handler call
            // belongs to its own rocket.
            t.ReachedDestinationEvent += ProjectileCollided;
            // Attaching with zero offset and then detaching places the rocket at the firing dummy
            // before it is thrown.
            t.AttachTo( _firingDummy, Vector3.zero, Quaternion.identity );
            t.Detach();
            t.Throw( dir, null, velocity, _timeToLive );
        }

        private void ProjectileCollided( ThrowableObject throwable )
        {

            // The protagonist is looked up on the first impact and then cached.
            if ( _player == null )
                _player = GameplayController.PlayerController.Protagonist;

            if (_hitSound != null)
            {
                _hitSound.Play( throwable.transform.position );
            }
            
            // The last argument is null here, while the player launcher passes each hit unit's
            // destructible.
            _player.destructible.ReceiveDamage( this, 
                new ExplosiveDamageDescription( _damage.damage,
                                    _damage.human_multiplier,
                                    _damage.turrets_multiplier,
                                    _damage.explosives_multiplier,
                                    _damage.cover_damage, false, throwable.transform.position ), null );           
        }

        public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
        {
            base.MakeShotToTarget( target, damageMultiplier );
            MakeShotWithVelocity( target - firingPosition, _projectileVelocity );
        }

        public override float GetMinTargetingAngleCos()
        {
            // A cosine of 0.99 allows about 8 degrees off-axis, which is wider than the player
            // launchers' 0.999.
            return 0.99f;
        }

        public override void ApplyBonusEffect( float effect )
        {
            float _coverMultiplier = _ref.rocket_cover_damage_multiplier;
            // The bonus scales the base damage, but cover damage stays the ref multiplier times
            // the unscaled level damage.
            _damage = new DamageDescription( _lvlRef.damage * ( 1 + effect ), 1.0f, 1.0f, 1.0f, _coverMultiplier * _lvlRef.damage, false );
        }
    }
}
