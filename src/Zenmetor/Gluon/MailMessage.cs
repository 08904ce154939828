using System;

namespace zenmetor.Gluon
{
	/// <summary>
	/// A mail of the player's mailbox: sent by the server (rewards, event results, battle reports) or by another
	/// player. The subject says what the body is (Consts.*_MAIL_SUBJECT); the body is the JSON of that subject's
	/// data.
	/// </summary>
	[Serializable]
	public class MailMessage
	{
		public string id;
		public string subject;
		public string body;
		public bool isRead;
	}
}
