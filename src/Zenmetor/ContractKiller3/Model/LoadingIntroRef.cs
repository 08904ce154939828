/*
 * Plain intro text record: a tag, a text id, a speaker and an order value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingIntroRef : EntityRef
	{
		public string tag;
		
		public string lid_text;
		
		public LoadingIntroSpeaker speaker;
		
		public int order;
		
		public LoadingIntroRef() : base()
		{
		}
	}
}
