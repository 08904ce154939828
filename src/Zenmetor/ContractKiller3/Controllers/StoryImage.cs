namespace Zenmetor.ContractKiller3.Controllers
{
	/// <summary>
	/// A picture of a story, by its address.
	/// </summary>
	public class StoryImage
	{
		public string url;
	}
}
