namespace Zenmetor.ContractKiller3.Controllers
{
	/// <summary>
	/// How a story is posted to the social network.
	/// </summary>
	public enum StoryType
	{
		Post,
		Photo,
		FeedPost
	}
}
