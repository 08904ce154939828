using zenmetor.Gluon;

namespace zenmetor.CGS.Internal.Network
{
	/// <summary>
	/// The Facebook log-ins: a Facebook player's own log-in, the registration of Facebook on the device's player
	/// and its association with a further player. Each sends the Facebook session to the server over the client's
	/// connection; this build's client never connects, so each fails with SEND_ERROR (Gluon.loginError).
	/// </summary>
	public class LoginFacebookFlow
	{
		public delegate void OnFacebookLoginCompleteDelegate(bool success);

		private const string NOT_CONNECTED = "Not connected to Gluon";

		private readonly IFacebookWrapper _facebook;

		public LoginFacebookFlow(IFacebookWrapper facebook)
		{
			_facebook = facebook;
		}

		public void LoginFacebookPlayer(OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
		{
			Fail("LoginFacebookPlayer", onFacebookLoginComplete);
		}

		public void RegisterFacebookPlayer(OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
		{
			Fail("RegisterFacebookPlayer", onFacebookLoginComplete);
		}

		public void AssociateFacebookToAdditionalPlayer(OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
		{
			Fail("AssociateFacebookToAdditionalPlayer", onFacebookLoginComplete);
		}

		/// <summary>
		/// Ends the Facebook session; false when there was none (or no Facebook at all).
		/// </summary>
		public bool FacebookLogout()
		{
			return _facebook != null && _facebook.Logout();
		}

		public string GetFacebookName()
		{
			return _facebook == null ? null : _facebook.GetName();
		}

		private void Fail(string request, OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
		{
			GluonClient.Instance.LogMessage("[LoginFacebookFlow] " + request + " not sent: " + NOT_CONNECTED, LogLevel.LOG_LEVEL_WARN);
			zenmetor.Gluon.Gluon.Instance.loginError = ErrorType.SEND_ERROR;
			zenmetor.Gluon.Gluon.Instance.loginErrorDescription = NOT_CONNECTED;
			onFacebookLoginComplete(false);
		}
	}
}
