namespace zenmetor.Gluon
{
	/// <summary>
	/// Reads the player's mailbox (Gluon.GetMail).
	/// </summary>
	public class GetMailMessage : GluonMessage
	{
		public GetMailResponse response = new GetMailResponse();
	}
}
