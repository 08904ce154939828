namespace zenmetor.Gluon
{
	/// <summary>
	/// A score to post to a leaderboard (Gluon.SetLeaderboardEntry): the board, whose score it is, and the score.
	/// </summary>
	public class LeaderboardEntry
	{
		public string leaderboardId;
		public string ownerId;
		public long value;

		public LeaderboardEntry(string leaderboardId, string ownerId, long value)
		{
			this.leaderboardId = leaderboardId;
			this.ownerId = ownerId;
			this.value = value;
		}
	}
}
