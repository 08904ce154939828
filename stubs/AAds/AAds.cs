// Stand-in for the maker's Android ads plugin, Zenmetor.Plugins.AAds: the SponsorPay and Tapjoy offer walls behind
// it. No ad network can be reached here: the offer walls do not open and nothing is earned. Only the calls that the
// game makes.
namespace Zenmetor.Plugins.AAds
{
	public static class SponsorPay
	{
		public static void LaunchOfferWall()
		{
		}
	}
}

namespace Zenmetor.Plugins.AAds.IAPs
{
	public static class AAds
	{
		public static readonly OfferWall Tapjoy = new OfferWall();

		public class OfferWall
		{
			public void Launch(bool showEarnedCurrency)
			{
			}
		}
	}
}
