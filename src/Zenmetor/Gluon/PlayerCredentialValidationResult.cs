namespace zenmetor.Gluon
{
	/// <summary>
	/// Status of a player search's reply: Ok when players were looked up, Error when the search failed (the
	/// reply's description says why).
	/// </summary>
	public enum PlayerCredentialValidationResult
	{
		Ok,
		Error,
	}
}
