using System.Collections.Generic;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The entries of one leaderboard from one rank to another, top first (Gluon.GetLeaderboardEntriesByRankRange).
	/// </summary>
	public class GetLeaderboardEntriesByRankRangeMessage : GluonMessage
	{
		public class Response
		{
			public List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
		}

		public Response response = new Response();
	}
}
