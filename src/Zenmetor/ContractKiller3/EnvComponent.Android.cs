using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The Android build's part of EnvComponent: the platform helpers follow the application's life.
	/// </summary>
	public partial class EnvComponent
	{
		partial void UpdatePlatform()
		{
			if (CustomAndroidUtils.Instance != null)
			{
				CustomAndroidUtils.Instance.HandleUpdates();
			}
		}

		partial void ResumePlatform()
		{
			if (CustomAndroidUtils.Instance != null)
			{
				CustomAndroidUtils.Instance.OnResume();
			}
		}

		partial void DestroyPlatform()
		{
			if (CustomAndroidUtils.Instance != null)
			{
				CustomAndroidUtils.Instance.OnDestroy();
			}
		}

		/// <summary>
		/// Runs each time the landing screen opens: the game counts as loaded from then on; the first time, the
		/// start that waits for the intro runs (sign-in, attribution), and the game services button is moved clear
		/// of the others once.
		/// </summary>
		public IEnumerator LandingScreenActions()
		{
			// The screen's buttons are in place one frame later.
			yield return null;
			if (!CustomAndroidUtils.isGameLoaded)
			{
				CustomAndroidUtils.isGameLoaded = true;
				CustomAndroidUtils.Instance.PostIntroInit();
			}
			if (!CustomAndroidUtils.isButtonOverlapFixed)
			{
				CustomAndroidUtils.ButtonOverlapFix();
			}
		}

		/// <summary>
		/// The same account signed in on another device while the game was still loading: the dialog waits until
		/// dialogs can be shown.
		/// </summary>
		public void UserAccountConflictPopup()
		{
			ScreensManager.ShowDialogWhenAvailable(() => StandardDialog.CreateOK("User Already Signed In",
				"User is already signed in from a different device.",
				ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution));
		}
	}
}
