namespace zenmetor.Gluon
{
	/// <summary>
	/// What a player search (Gluon.SearchForPlayers) matches. The callers spell the nickname both ways.
	/// </summary>
	public enum PlayerCredentialType
	{
		NICKNAME,
		Nickname = NICKNAME,
	}
}
