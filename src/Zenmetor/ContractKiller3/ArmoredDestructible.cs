/*
 * A destructible that passes each incoming hit through its attached armor, if there is one, before
 * the base damage handling runs.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3 {
    public class ArmoredDestructible : Zenmetor.Destructible.Destructible {
        private IArmor _armor = null;

        public ArmoredDestructible() {
        }

        public void ApplyArmor(IArmor armor) {
            _armor = armor;
        }

        public IArmor GetArmor() {
            return _armor;
        }

        public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable) {
            // Ignored hits return before reaching the armor, so they cost it no durability and
            // leave the damage untouched.
            if( ignoreDamage )
                return DamageResult.Ignored;

            DamageDescription modifiedDamage = damage;
            if( _armor != null )
                modifiedDamage = _armor.ModifyDamage(damage);

            return base.ReceiveDamage(weapon, modifiedDamage, hitable);
        }
    }
}
