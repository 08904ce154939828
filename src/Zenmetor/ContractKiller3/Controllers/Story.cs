namespace Zenmetor.ContractKiller3.Controllers
{
	/// <summary>
	/// A story to share (ShareAdapter builds them): the action done on the object, a caption, and
	/// how it is posted.
	/// </summary>
	public class Story
	{
		public string actionType;
		public StoryObject obj;
		public string caption;
		public StoryType type;
	}
}
