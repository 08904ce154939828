namespace zenmetor.Gluon
{
	/// <summary>
	/// Status of a player attributes reply: Ok when the attributes came, Error when the request failed (the
	/// reply's description says why).
	/// </summary>
	public enum PlayerAttributeRequestResult
	{
		Ok,
		Error,
	}
}
