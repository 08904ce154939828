/*
 * Plain record of a floor and a price; EndlessModeRef collects these by id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class TicketRef : EntityRef
	{
		public int floor;
		
		public int price;
		
		public TicketRef() : base()
		{
		}
	}
}
