// Stand-in for the maker's Fyber (formerly SponsorPay) offer-wall plugin, Zenmetor.Fyber. The offer wall can't be
// reached here: asked to show, it closes again at once, and nothing is earned. Only the calls that the game makes.
using System;

namespace Zenmetor
{
	public static class Fyber
	{
		public static event Action onOfferwallClosed;

		public static void Init(string appId, string userId, string securityToken, bool startSession)
		{
		}

		public static void ShowOfferwall()
		{
			Action handler = onOfferwallClosed;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
