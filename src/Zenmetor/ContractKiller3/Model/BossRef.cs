/*
 * Declares a subclass of GuardRef that adds no fields or behaviour of its own.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class BossRef : GuardRef
	{
		public BossRef() : base()
		{
		}
	}
}
