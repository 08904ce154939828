using System;
using Services;

/// <summary>
/// The online and social part of Env: the cloud client's service (gluon: ZenmetorOnOffline in the offline build),
/// the leaderboards' timed events, the mailbox (MailOffline in the offline build) and the device's own mail,
/// Facebook, the notifications and the deep links.
/// </summary>
public static partial class Env
{
	public static ZenmetorOn gluon;
	public static Leaderboards leaderboards;
	public static Mail mail;
	public static LocalMail localMail;
	public static FacebookService fb;

	/// <summary>
	/// The Facebook session that the cloud client's Facebook log-in sees: fb.
	/// </summary>
	public static zenmetor.Gluon.IFacebookWrapper fbWrapper;

	public static Notifications notifications;
	public static DeepLinking deepLinking;

	/// <summary>
	/// After a fight: the mailbox is read (its rewards and results handled), then the leaderboards are synced, then
	/// onComplete runs, so what follows sees the fight's results.
	/// </summary>
	public static void SyncMailLeaderboards(Action onComplete)
	{
		mail.Poll(() => leaderboards.SyncIfNeeded(onComplete, true));
	}
}
