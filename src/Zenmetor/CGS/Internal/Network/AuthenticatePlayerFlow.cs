using zenmetor.CGS.Internal;
using zenmetor.Gluon;

namespace zenmetor.CGS.Internal.Network
{
	/// <summary>
	/// The device log-in and the account requests that go with it (the nickname), sent over the client's
	/// connection. This build's client never connects (GluonClient), so nothing is sent: an authentication
	/// returns ERROR and a nickname change reports failure.
	/// </summary>
	public class AuthenticatePlayerFlow
	{
		public delegate void OnAuthenticated(bool success);

		public delegate void OnChangedNickName(bool success);

		/// <summary>
		/// Hears of a connection that the server ended, with the server's description.
		/// </summary>
		public zenmetor.Gluon.Gluon.DisconnectHandler onDisconnectedWithDescription;

		/// <summary>
		/// Sends the device's (or the stored session's) credentials. PENDING when sent, and onAuthenticated gets
		/// the result; otherwise nothing was sent and onAuthenticated is not called.
		/// </summary>
		public AuthenticationState AuthenticateDevice(OnAuthenticated onAuthenticated)
		{
			GluonClient.Instance.LogMessage("[AuthenticatePlayerFlow] Not connected, the device is not authenticated", LogLevel.LOG_LEVEL_WARN);
			return AuthenticationState.ERROR;
		}

		public void ChangeNickName(string currentName, string proposedName, OnChangedNickName onChangedNickName, float? timeoutInSeconds)
		{
			GluonClient.Instance.LogMessage("[AuthenticatePlayerFlow] Not connected, the nickname stays " + currentName, LogLevel.LOG_LEVEL_WARN);
			if (onChangedNickName != null)
			{
				onChangedNickName(false);
			}
		}
	}
}
