/*
 * Lowers incoming damage by a fixed fraction while durability remains, and each armored hit costs
 * one point. The durability and reduction limits come from the ArmorRef that matches the data's
 * id.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3 {
    public class Armor: IArmor {
        ArmorData _data;
        /// <summary>
        /// Durability is computed from _data.SufferedDamage, which may already hold wear.
        /// _sufferedDamage counts only the hits taken by this instance, starting from zero.
        /// </summary>
        float _sufferedDamage,
              _maxDurability,
              _damageReduce;

        public Armor(ArmorData data) {
            if( data == null )
                return;

            _data = data;

            ArmorRef attr = Env.play.reference.Get<ArmorRef>(_data.Id);
            if( attr == null )
                return;

            _maxDurability = attr.durability;
            _damageReduce  = attr.damage_reduction;
            _sufferedDamage = 0;
        }

        /// <summary>
        /// Example: durability 3, 2 hits taken, reduction 0.25. Durability 1 is positive, so wear
        /// rises to 3 and durability 0 still passes the analytics check. Damage 100 becomes 75. The
        /// next hit finds durability 0 and returns the damage unchanged. The clamps keep the
        /// results between 0 and the original values.
        /// </summary>
        virtual public DamageDescription ModifyDamage(DamageDescription damage) {
            if( GetDurability() > 0 ) {
                _data.SufferedDamage += 1;
                _sufferedDamage      += 1;

                if( GetDurability() >= 0 )
                    Env.gameAnalytics.OnArmorDamaged();

                damage = new DamageDescription(
                        Mathf.Clamp(damage.damage * (1-_damageReduce), 0, damage.damage),
                        damage.human_multiplier, damage.turrets_multiplier, damage.explosives_multiplier,
                        Mathf.Clamp(damage.cover_damage * (1-_damageReduce), 0, damage.cover_damage),
                        damage.stun, damage.critical
                    );
            }
            return damage;
        }

        public float GetMaxDurability() { return _maxDurability; }

        public float GetDurability() { return _maxDurability - _data.SufferedDamage; }

        public float GetSufferedDamage() { return _sufferedDamage; }

        public ArmorData GetArmor() { return _data; }
    }
}
