/*
 * Enemy variant of the drone minigun. It reuses the player minigun's firing and barrel spin, then
 * applies damage directly to the protagonist on every shot. That damage comes from the level
 * value, can be scaled by ApplyBonusEffect, and is applied wherever the fired shot goes.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneWeapon_Minigun_Enemy : SupportDroneWeapon_Minigun_Player
    {
        PlayerUnit _player = null;
        float _enemyDamage = 0;

        public SupportDroneWeapon_Minigun_Enemy()
        {
        }

        public override void Init( SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl )
        {
            base.Init( weapon, lvl );
            dispersion = 0.0f;
            _enemyDamage = lvl.damage;
        }

        public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
        {
            // The Player version resets the cooldown, spins the barrels and fires the one shot.
            base.MakeShotToTarget( target, damageMultiplier );

            // The protagonist is looked up on the first shot and then cached.
            if ( _player == null )
                _player = GameplayController.PlayerController.Protagonist;

            _player.destructible.ReceiveDamage( this, new DamageDescription( _enemyDamage ), null );
        }

        public override void ApplyBonusEffect( float effect )
        {
            base.ApplyBonusEffect( effect );
            // Runs after the base rebuilds _damage, so both the fired shot and the direct player
            // damage use the bonus, each from the unscaled level value.
            _enemyDamage = _lvlRef.damage * ( 1 + effect );
        }
    }
}
