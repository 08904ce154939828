/*
 * Abstract base for drone weapons that holds the shared cooldown timer and the config refs. Init
 * stores the weapon and level refs, loads an optional hit sound and looks up the firing dummy.
 * Update adds frame time to the timer, and MakeShotToUnit or MakeShotToTarget resets it. Available
 * compares the timer with the initial cooldown after SetInitialColdown, and with the regular
 * cooldown after any shot. Derived Init overrides call base.Init before setting their own fields,
 * and derived shots call the base shot methods so the timer resets.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public abstract class SupportDroneWeapon : ISupportDroneWeapon
    {
        /// <summary>
        /// True from SetInitialColdown until the next shot; it selects which cooldown Available
        /// checks.
        /// </summary>
        bool _initialCooldown = false;
        float _lastShotTimePassed = 0f;

        protected SupportDroneWeaponRef _ref = null;
        protected SupportDroneWeaponLevelRef _lvlRef = null;
        protected SoundManager.ISoundEffect _hitSound = null;

        protected string FIRING_DUMMY_NAME = "fire";

        protected SupportDroneWeapon() { }

        public override void SetInitialColdown()
        {
            _initialCooldown = true;
            _lastShotTimePassed = 0;
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            _ref = weapon;
            _lvlRef = lvl;

            if ( !string.IsNullOrEmpty( weapon.hit_sound_id ) )
            {
                _hitSound = SoundManager.SoundManager.Instance.GetEffect( weapon.hit_sound_id );
            }

            // If this lookup returns null, _firingDummy keeps its previous value.
            Transform tr = FindDummyInTransform( transform, FIRING_DUMMY_NAME );

            if ( tr != null )
                _firingDummy = tr;

        }

        public override void MakeShotToUnit( Unit player, float damageMultiplier )
        {
            _initialCooldown = false;
            _lastShotTimePassed = 0;
        }

        public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
        {
            _initialCooldown = false;
            _lastShotTimePassed = 0;
        }

        public override bool Available {
            get {
                // The comparisons are strict: with a cooldown of 2, the weapon is not available at
                // exactly 2.0 s but is at 2.01 s.
                if ( _initialCooldown )
                {
                    return ( _lastShotTimePassed > _lvlRef.initial_cooldown );

                } 

                return ( _lastShotTimePassed > _lvlRef.cooldown );
            }
        }

        protected override void Update()
        {
            base.Update();
            _lastShotTimePassed += Time.deltaTime;
        }

        public override float GetMinTargetingAngleCos()
        {
            // A cosine of -1 accepts a target in any direction.
            return -1; // 180 grad
        }

        public override Model.DroneWeaponType GetWeaponType()
        {
            return _ref.weapon_type;
        }
    }
}
