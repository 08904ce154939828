namespace zenmetor.Gluon
{
	/// <summary>
	/// What a log-in call did: LOGIN_IN_PROGRESS means its callback will come; the other two mean it won't, and
	/// Gluon.loginError says why.
	/// </summary>
	public enum LoginState
	{
		LOGIN_IN_PROGRESS,
		ALREADY_LOGGED_IN,
		ERROR,
	}
}
