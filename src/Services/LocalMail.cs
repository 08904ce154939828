namespace Services
{
	/// <summary>
	/// The mail that the device itself holds for the player. In the offline build the mailbox is on the device
	/// (MailOffline) and nothing polls it on a timer, so each time the landing screen opens, the mails that the game
	/// acts on are read and handled (Mail.Poll). Online the mailbox service polls the server by itself.
	/// </summary>
	public class LocalMail : Service
	{
		public void ShowLocalMail()
		{
			if (Env.flags.Has(EnvFlags.UsesOfflineProxy) && Env.mail.IsInIdleState())
			{
				Env.mail.Poll();
			}
		}
	}
}
