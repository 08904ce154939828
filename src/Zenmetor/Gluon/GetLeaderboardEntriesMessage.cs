using System.Collections.Generic;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The entries of given owners (players or clans) on one leaderboard (Gluon.GetLeaderboardEntries). Owners
	/// without an entry are left out of the reply.
	/// </summary>
	public class GetLeaderboardEntriesMessage : GluonMessage
	{
		public class Response
		{
			public List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
		}

		public Response response = new Response();
	}
}
