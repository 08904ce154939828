/*
 * Declares a requirements entry type that adds no members of its own.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class BaseUpgradeRequirementsRef : UpgradeRequirementsRef
	{
	}
}
