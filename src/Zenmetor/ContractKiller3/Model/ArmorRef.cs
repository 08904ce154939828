/*
 * Armor entry carrying a float damage reduction and an integer durability.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class ArmorRef : EntityRef, IAlwaysAddableRef
	{
        public float damage_reduction;
        public int durability;
    }
}
