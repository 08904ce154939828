using zenmetor.Gluon;

namespace zenmetor.CGS.Internal.Network
{
	/// <summary>
	/// The e-mail log-in: sends the address and password to the server over the client's connection. This
	/// build's client never connects, so it fails with SEND_ERROR (Gluon.loginError).
	/// </summary>
	public class LoginEmailFlow
	{
		public delegate void OnEmailLoginCompleteDelegate(bool success);

		private const string NOT_CONNECTED = "Not connected to Gluon";

		public void LoginEmailPlayer(string email, string password, OnEmailLoginCompleteDelegate onEmailLoginComplete)
		{
			GluonClient.Instance.LogMessage("[LoginEmailFlow] Log-in of " + email + " not sent: " + NOT_CONNECTED, LogLevel.LOG_LEVEL_WARN);
			zenmetor.Gluon.Gluon.Instance.loginError = ErrorType.SEND_ERROR;
			zenmetor.Gluon.Gluon.Instance.loginErrorDescription = NOT_CONNECTED;
			onEmailLoginComplete(false);
		}
	}
}
