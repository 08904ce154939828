namespace zenmetor.Gluon
{
	/// <summary>
	/// Why the connection to the server ended, handed to the game's disconnect handler with a description.
	/// </summary>
	public enum DisconnectReason
	{
		ClientInitiated,
	}
}
