namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A store item that sells an upgrade of a weapon chosen when it is bought: the purchase names
	/// the weapon and the upgrade.
	/// </summary>
	public class WeaponUpgradeEntityRef : EntityRef
	{
	}
}
