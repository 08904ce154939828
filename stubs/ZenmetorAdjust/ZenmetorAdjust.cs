// Stand-in for the maker's Adjust attribution plugin, Zenmetor.ZenmetorAdjust. The Adjust service can't be reached
// here: nothing is tracked. Only the calls that the game makes.
namespace Zenmetor
{
	public static class ZenmetorAdjust
	{
		public static void Init(string appToken, bool sandbox)
		{
		}

		public static void TrackSuccessfulPurchase(int price, string eventToken)
		{
		}
	}
}
