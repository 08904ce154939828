namespace zenmetor.Gluon
{
	/// <summary>
	/// The kind of owner of leaderboard entries that a request asks for.
	/// </summary>
	public enum EntityType
	{
		PLAYER,
	}
}
