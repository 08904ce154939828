namespace zenmetor.CGS
{
	/// <summary>
	/// Called when a log-out (Gluon.Logout) has ended the connection.
	/// </summary>
	public delegate void OnLogoutDelegate();
}
