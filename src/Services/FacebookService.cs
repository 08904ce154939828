using System;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Controllers;
using Zenmetor.ContractKiller3.Model;
using FacebookSDK = Zenmetor.Plugins.ASocial.Facebook;

namespace Services
{
	/// <summary>
	/// The player's Facebook session as the game uses it: who the player is on Facebook (credentials: for the
	/// log-in reward, the invites and the analytics), whether stories may be shared and what they link to, and the
	/// dialogs that go with it. The session is the Facebook SDK's (Zenmetor.Plugins.ASocial.Facebook), which tells
	/// the player's id but not the name. The cloud client's Facebook log-in sees the session through
	/// IFacebookWrapper (Env.fbWrapper).
	/// </summary>
	public class FacebookService : Service, IFacebookWrapper
	{
		public class Credentials
		{
			public string id;
			public string name;

			/// <summary>
			/// Both the id and the name are known; the server's log-in reward needs both.
			/// </summary>
			public bool ContainsFullInfo
			{
				get { return !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name); }
			}
		}

		private const string SHARE_STORY_LINK_ID = "facebook_share_story_link";

		private readonly Credentials _credentials = new Credentials();

		/// <summary>
		/// The player's Facebook identity, read from the SDK's session each time; empty while not logged in.
		/// </summary>
		public Credentials credentials
		{
			get
			{
				_credentials.id = IsLoggedIn() ? FacebookSDK.GetID() : null;
				return _credentials;
			}
		}

		/// <summary>
		/// Stories are shared only with a Facebook session and while the player's bragging setting is on.
		/// </summary>
		public bool sharingAllowed
		{
			get { return IsLoggedIn() && Env.play.rules.gameState.gameSettingsData.BraggingEnabled; }
		}

		/// <summary>
		/// The page that shared stories link to (the reference's setting; empty without one).
		/// </summary>
		public string shareStoryLink
		{
			get { return Env.play.reference.GetStringOrDefault(SHARE_STORY_LINK_ID, string.Empty); }
		}

		/// <summary>
		/// Shows the store item that the Facebook log-in reward gave.
		/// </summary>
		public void ShowLoginRewardDialog(string storeItemId)
		{
			IAPPurchaisedDialog.Create(storeItemId);
		}

		/// <summary>
		/// Shares a story in the Facebook share dialog; onComplete gets whether it was shared. A null story (sharing
		/// off, or the story disabled) is not shared; and this build's Facebook SDK has no share dialog, so no story
		/// is.
		/// </summary>
		public void ShareWithDialog(Story story, Action<bool> onComplete)
		{
			onComplete.InvokeEvent(false);
		}

		public string GetName()
		{
			return credentials.name;
		}

		/// <summary>
		/// The SDK has no log-out call here, so no session is ended.
		/// </summary>
		public bool Logout()
		{
			return false;
		}

		private static bool IsLoggedIn()
		{
			return Env.facebookInit && FacebookSDK.IsLoggedIn();
		}
	}
}
