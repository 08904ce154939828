namespace Zenmetor.ContractKiller3.Controllers
{
	/// <summary>
	/// The object a story is about (e.g. a weapon): its open-graph type, link, title, text and
	/// picture.
	/// </summary>
	public class StoryObject
	{
		public string type;
		public string url;
		public string title;
		public string description;
		public StoryImage image;
	}
}
