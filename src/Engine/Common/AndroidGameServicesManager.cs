using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Plugins.ASocial;

namespace Engine.Common
{
	/// <summary>
	/// The game's side of the Android game services (Google Play Game Services): sign-in, the
	/// achievements and leaderboards screens, achievement progress, and the id the player logs in
	/// to the game server with. Nothing is shown or reported until the player is signed in.
	/// </summary>
	public class AndroidGameServicesManager
	{
		/// <summary>
		/// The id the game logs in to its server with; empty until the first login sets it.
		/// </summary>
		public string mZenmetorOnID = string.Empty;

		/// <summary>
		/// The Facebook messages (requests and gifts) from the last update, until they are claimed.
		/// </summary>
		public List<FacebookEDSMessage> _cachedMessages = new List<FacebookEDSMessage>();

		public void SignIn()
		{
			if (!PlayGameServices.IsSignedIn)
			{
				PlayGameServices.SignIn();
			}
		}

		public void ShowAchievements()
		{
			if (!PlayGameServices.IsSignedIn)
			{
				ADebug.Log("DDD: AndroidGameServicesManager.ShowAchievements: not signed in");
			}
		}

		public void ShowLeaderboards()
		{
			if (!PlayGameServices.IsSignedIn)
			{
				ADebug.Log("DDD: AndroidGameServicesManager.ShowLeaderboards: not signed in");
			}
		}

			/// <summary>
		/// Progress in percent (0 to 100) of the achievement with the id.
		/// </summary>
		public void UpdateAchievementProgress(string achievementId, float percentage)
		{
			// Reported only for a signed-in player, and the stand-in services sign no one in.
		}

		/// <summary>
		/// Waits a frame, for the landing screen to be built, before the sign-in buttons are set to
		/// the sign-in state. No buttons are made while the services can't be reached.
		/// </summary>
		public IEnumerator DelayedCheckASocialButtonStates()
		{
			yield return null;
		}

		public void DestroyASocialButtons()
		{
		}

		/// <summary>
		/// The player signed in on another device, and the server closed this session: the game
		/// starts again.
		/// </summary>
		public void UserAlreadySignedInResolution()
		{
			CustomAndroidUtils.networkSignInErrorPopupShowing = false;
			CustomAndroidUtils.Instance.RestartGame();
		}

		public void OnDestroy()
		{
		}
	}
}
