/*
 * Plain record holding a single duration value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class WatchdogRef : EntityRef
	{
		public float duration;
		
		public WatchdogRef() : base()
		{
		}
	}
}
