namespace zenmetor.Gluon
{
	/// <summary>
	/// A request to the game's own server code, relayed by the service (Gluon.CustomGameServerMessage); the reply
	/// is the server code's text.
	/// </summary>
	public class CustomGameServerMessageMessage : GluonMessage
	{
		public string response;
	}
}
