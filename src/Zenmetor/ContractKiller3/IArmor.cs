using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Armour worn by a destructible: it changes each hit before the hit is taken.
	/// </summary>
	public interface IArmor
	{
		DamageDescription ModifyDamage(DamageDescription damage);
	}
}
