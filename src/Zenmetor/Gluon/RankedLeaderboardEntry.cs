using System;

namespace zenmetor.Gluon
{
	/// <summary>
	/// A leaderboard entry as the server reports it: the owner (a player id, or a clan's name on clan boards),
	/// the score, its rank on the board (1 is the top) and the owner's display name.
	/// </summary>
	[Serializable]
	public class RankedLeaderboardEntry
	{
		public string ownerId;
		public long value;
		public long entryValueRank;
		public string extraInfo;
	}
}
