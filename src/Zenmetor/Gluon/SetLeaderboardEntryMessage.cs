namespace zenmetor.Gluon
{
	/// <summary>
	/// Posts a score to a leaderboard (Gluon.SetLeaderboardEntry); the reply carries nothing but success.
	/// </summary>
	public class SetLeaderboardEntryMessage : GluonMessage
	{
	}
}
