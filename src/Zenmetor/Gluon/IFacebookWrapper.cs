namespace zenmetor.Gluon
{
	/// <summary>
	/// The game's Facebook session as the client's Facebook log-in sees it (given to Gluon.InitGluon).
	/// </summary>
	public interface IFacebookWrapper
	{
		/// <summary>
		/// The player's name on Facebook; null or empty when not known.
		/// </summary>
		string GetName();

		/// <summary>
		/// Ends the Facebook session; false when there was none to end.
		/// </summary>
		bool Logout();
	}
}
