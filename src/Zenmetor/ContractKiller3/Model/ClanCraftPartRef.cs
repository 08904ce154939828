/*
 * Subclass of CraftPartRef tagged with IClanItem; it adds no fields or behaviour.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class ClanCraftPartRef : CraftPartRef, IClanItem
	{
		public ClanCraftPartRef()
		{
		}
	}
}
