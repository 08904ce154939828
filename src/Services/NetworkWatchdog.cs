using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// Tells the player about network errors: one error dialog at a time, until the connection is made
	/// again (Reset). Closing a dialog of type Restart restarts the game.
	/// </summary>
	public class NetworkWatchdog : Service
	{
		private NetworkErrorDesc _shownError;

		public void ErrorDispatch(NetworkErrorDesc error)
		{
			Debug.LogError("NetworkWatchdog: " + error.printoutUI);
			if (_shownError != null)
			{
				return;
			}
			_shownError = error;
			StandardDialog.CreateOK(error.caption, error.message, () => OnErrorDialogClosed(error));
		}

		/// <summary>
		/// The connection works again: the next error is shown.
		/// </summary>
		public void Reset()
		{
			_shownError = null;
		}

		private void OnErrorDialogClosed(NetworkErrorDesc error)
		{
			if (error.dialogType == ErrorDialogType.Restart)
			{
				Env.Restart();
			}
			else
			{
				_shownError = null;
			}
		}
	}
}
