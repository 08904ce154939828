// Stand-in for the maker's anti-cheat utilities, ACS.Utils: the native check for a rooted (jailbroken) device. This
// machine is not treated as rooted. Only the calls that the game makes.
namespace ACS.Utils
{
	public static class Integrity
	{
		public static bool IsJailbroken()
		{
			return false;
		}
	}
}
