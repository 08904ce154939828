using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Links that open the game at one of its screens: "...?screen=StoreScreen&amp;select=si_id" names the screen by
	/// its class and what to select there (a store item, on the store screen). ScreensManager processes a pending
	/// link when the menus run; the analytics record it. The platform hands over the link that the game was launched
	/// with (the intent on Android), which is pending from the start.
	/// </summary>
	public class DeepLinking : Service
	{
		private string _link;

		public override void StartUp()
		{
			base.StartUp();
			_link = AJavaTools.GameInfo.GetIntentData();
		}

		public bool HaveLink
		{
			get { return !string.IsNullOrEmpty(_link); }
		}

		/// <summary>
		/// Takes the pending link, records it and opens its screen. A screen name that names no screen opens nothing.
		/// </summary>
		public void ProcessLink()
		{
			string link = _link;
			_link = null;

			string screen = GetParameter(link, "screen");
			string select = GetParameter(link, "select");
			Env.gameAnalytics.deepLinking.Process(screen, select);

			Type screenType = string.IsNullOrEmpty(screen) ? null : typeof(BaseScreen).Assembly.GetType(typeof(BaseScreen).Namespace + "." + screen);
			if (screenType == null || screenType.IsAbstract || !typeof(BaseScreen).IsAssignableFrom(screenType))
			{
				return;
			}

			// The store shows the category of the item to select.
			StoreItemRef item = string.IsNullOrEmpty(select) ? null : Env.play.reference.Find<StoreItemRef>(select);
			ScreensManager.Instance.SwitchTo(screenType, s =>
			{
				if (s is StoreScreen && item != null)
				{
					StoreScreen.SetupAsDefault(item.Get_category_id());
				}
			}, true, false, false, s =>
			{
				StoreScreen storeScreen = s as StoreScreen;
				if (storeScreen != null && !string.IsNullOrEmpty(select))
				{
					storeScreen.SelectStoreItem(select);
				}
			});
		}

		/// <summary>
		/// The value of a query parameter of the link; empty when the link has none of that name.
		/// </summary>
		private static string GetParameter(string link, string name)
		{
			int queryStart = link.IndexOf('?');
			string query = queryStart < 0 ? link : link.Substring(queryStart + 1);
			foreach (string pair in query.Split('&'))
			{
				int separator = pair.IndexOf('=');
				if (separator > 0 && pair.Substring(0, separator) == name)
				{
					return Uri.UnescapeDataString(pair.Substring(separator + 1));
				}
			}
			return string.Empty;
		}
	}
}
