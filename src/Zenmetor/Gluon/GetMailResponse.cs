using System.Collections.Generic;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The mails of the player's mailbox that a mail request asked for.
	/// </summary>
	public class GetMailResponse
	{
		public List<MailMessage> messages = new List<MailMessage>();
	}
}
