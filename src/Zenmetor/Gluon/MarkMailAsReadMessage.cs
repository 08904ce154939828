namespace zenmetor.Gluon
{
	/// <summary>
	/// Marks a mail of the player's mailbox as read on the server (Gluon.MarkMailAsRead).
	/// </summary>
	public class MarkMailAsReadMessage : GluonMessage
	{
	}
}
