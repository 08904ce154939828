// Stand-in for the maker's Android social plugin, Zenmetor.Plugins.ASocial: its bridges to the Facebook SDK, Google
// Play Game Services and Amazon GameCircle. None of them can be reached here: no one is logged in or signed in, there
// is no Facebook id, purchases are not reported, and the leaderboard screens do not open. Only the calls that the game
// makes.
namespace Zenmetor.Plugins.ASocial
{
	public static class Facebook
	{
		public static void Init()
		{
		}

		public static bool IsLoggedIn()
		{
			return false;
		}

		/// <summary>The logged-in user's Facebook id, or null when no one is logged in.</summary>
		public static string GetID()
		{
			return null;
		}

		public static void LogPurchase(double amount, string currency)
		{
		}
	}

	public static class PlayGameServices
	{
		public static bool IsSignedIn
		{
			get { return false; }
		}

		/// <summary>Starts the sign-in flow; the services can't be reached, so no one is signed in.</summary>
		public static void SignIn()
		{
		}
	}

	public static class Amazon
	{
		public static void ShowLeaderBoards()
		{
		}
	}
}
