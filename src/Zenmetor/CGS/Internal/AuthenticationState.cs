namespace zenmetor.CGS.Internal
{
	/// <summary>
	/// What an authentication request did: PENDING means it was sent and its callback will come; the others
	/// mean nothing was sent and no callback will come.
	/// </summary>
	public enum AuthenticationState
	{
		PENDING,
		ALREADY_AUTHENTICATED,
		ERROR,
	}
}
