/*
 * Handles damage to AI units: stun hits count as nothing, and head hits from player weapons are
 * scaled by that weapon's headshot multiplier before the base destructible applies them.
 */
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIDestructible : Zenmetor.Destructible.Destructible
    {
        public Hitable HeadHitable;

        protected override float GetActualDamage(DamageDescription damage)
        {
            // Stun damage counts as zero; any other hit uses human_damage.
            return damage.stun ? 0f : damage.human_damage;
        }

		public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {   
            // The multiplier stays 1 for body hits and for head hits from any weapon that is not a
            // PlayerWeapon; a multiplier of 2 turns damage 10 into 20.
            float actual_damage_multiplier = 1.0f;
            if (HeadHitable != null && HeadHitable == hitable)
            {
                PlayerWeapon player_weapon = (weapon as PlayerWeapon);
                if (player_weapon != null)
                {
                    actual_damage_multiplier = (weapon as PlayerWeapon).headshot_damage_multiplier;
                }
            }
            
            // This scales damage.damage, and with it human_damage, which is what GetActualDamage returns.
            damage.damage *= actual_damage_multiplier;
            
            return base.ReceiveDamage(weapon, damage, hitable);
        }
    }
}
