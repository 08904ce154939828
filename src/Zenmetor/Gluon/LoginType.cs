namespace zenmetor.Gluon
{
	/// <summary>
	/// How the player is logged in: NONE for the device alone, or a social account on top of it.
	/// </summary>
	public enum LoginType
	{
		NONE,
		FACEBOOK,
		EMAIL,
	}
}
