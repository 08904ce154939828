using Services;

/// <summary>
/// The game server's side of Env: the commands (cgs) and how they travel (netflow, answered by the
/// offline proxy in the offline build), the server's pushes, and the watchdogs of network errors and
/// of timed items.
/// </summary>
public static partial class Env
{
	public static Netflow netflow;
	public static CGS cgs;
	public static NetworkWatchdog networkWatchdog;
	public static ServerPushes serverPushes;
	public static Watchdog watchdog;
	public static LocalWatchdog localWatchdog;
}
