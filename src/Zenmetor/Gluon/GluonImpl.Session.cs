using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.CGS;
using zenmetor.CGS.Internal;
using zenmetor.CGS.Internal.Network;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The client's session: its set-up, the connection and its resets, the log-in entry point, the disconnects,
	/// and the service requests. The log-in flows themselves are in GluonImpl.cs. The requests go out through
	/// GluonClient, which in this build has no server: they complete unsent, failed, before they return.
	/// </summary>
	public sealed partial class GluonImpl
	{
		private const string NOT_CONNECTED = "Not connected to Gluon";

		private AuthenticatePlayerFlow authenticatePlayerFlow;
		private LoginFacebookFlow loginFacebookFlow;
		private LoginEmailFlow loginEmailFlow;

		private DisconnectHandler _onDisconnect;
		private bool newLoginMethod;

		// The credentials of the device log-in, set by AuthenticateDevice.
		private string _loginId;
		private string _password;
		private string _deviceId;

		// The e-mail log-in's credentials, kept until the connection is open.
		private string loginEmailEmailAddress;
		private string loginEmailPassword;
		private string rawPassword;

		private Action<bool> callersOnLogin;
		private LoginFacebookFlow.OnFacebookLoginCompleteDelegate callersOnLoginFacebook;
		private LoginFacebookFlow.OnFacebookLoginCompleteDelegate callersOnRegisterFacebook;
		private LoginFacebookFlow.OnFacebookLoginCompleteDelegate callersOnAssociateFacebook;
		private LoginEmailFlow.OnEmailLoginCompleteDelegate callersOnLoginEmail;
		private OnLogoutDelegate callersOnLogout;
		private OnLogoutDelegate onLogoutFacebookInternal;
		private OnLogoutDelegate onLogoutEmailInternal;

		// A failed social registration's error, kept while the device log-in is restored.
		private ErrorType registerFacebookError;
		private string registerFacebookErrorDescription;
		private ErrorType associateFacebookError;
		private string associateFacebookErrorDescription;

		// The server's time at the last heartbeat and the local time it came; until the first one the device's
		// clock stands in.
		private DateTime lastServerTime = DateTime.UtcNow;
		private DateTime lastHeartbeatResponseTime = DateTime.Now;

		private DateTime currentUtc
		{
			get { return lastServerTime + (DateTime.Now - lastHeartbeatResponseTime); }
		}

		// ------------------------------------------------------------------------------------ //

		// Set-up

		public override void InitGluon(string gameCode, IFacebookWrapper facebook, LogMessageHandler onLogMessage,
			DisconnectHandler onDisconnect, ExceptionHandler onException, string edgeDistributorUri, string store = null,
			bool useRedBlack = false, bool newLoginMethod = false)
		{
			GluonClient.Instance.SetHandlers(onLogMessage, onException);
			GluonClient.Instance.LogMessage("[GluonImpl] InitGluon, game: " + gameCode + ", store: " + store + ", edge: " + edgeDistributorUri, LogLevel.LOG_LEVEL_INFO);

			_onDisconnect = onDisconnect;
			this.newLoginMethod = newLoginMethod;
			// Without the red/black route there is no reconnect to wait for after a log-in.
			GluonClient.Instance.redBlackLoginComplete = !useRedBlack;

			loginFacebookFlow = new LoginFacebookFlow(facebook);
			loginEmailFlow = new LoginEmailFlow();

			// Removed first, so repeated inits keep one handler.
			GluonClient.Instance.OnUtcHeartbeat -= OnUtcHeartbeat;
			GluonClient.Instance.OnUtcHeartbeat += OnUtcHeartbeat;
		}

		public override void Think()
		{
			// The client reads its connection here; this build's client never has one, so there is nothing to pump.
		}

		// ------------------------------------------------------------------------------------ //

		// Login

		/// <summary>
		/// Restores the stored session and log-in type, then logs in the same way: Facebook through its flow, an
		/// e-mail player by authenticating the stored session, anyone else as the device. onLogin gets the result
		/// unless the return value is not LOGIN_IN_PROGRESS.
		/// </summary>
		public override LoginState Login(Action<bool> onLogin)
		{
			try
			{
				if (IsAuthenticated())
				{
					loginError = ErrorType.ALREADY_LOGGED_IN;
					loginErrorDescription = "Already Logged in with: " + loginType + ", need to first Logout";
					return LoginState.ALREADY_LOGGED_IN;
				}

				loginError = ErrorType.NO_ERROR;
				loginErrorDescription = string.Empty;
				callersOnLogin = onLogin;

				if (authenticatePlayerFlow == null)
				{
					authenticatePlayerFlow = new AuthenticatePlayerFlow();
					authenticatePlayerFlow.onDisconnectedWithDescription = OnDisconnectedUninitiatedWithDescription;
				}

				session = PlayerPrefs.GetString("Session", string.Empty);
				lastLoginType = PlayerPrefs.GetString("LastLoginType", string.Empty);

				if (lastLoginType == LoginType.FACEBOOK.ToString())
				{
					GluonClient.Instance.LogMessage("[GluonImpl] LastLoginType is FACEBOOK, logging in with Facebook...", LogLevel.LOG_LEVEL_INFO);
					loginType = LoginType.FACEBOOK;
					loginFacebookFlow.LoginFacebookPlayer(OnFacebookLoginCompleteForLogin);
				}
				else if (lastLoginType == LoginType.EMAIL.ToString())
				{
					GluonClient.Instance.LogMessage("[GluonImpl] LastLoginType is EMAIL, authenticating the stored session...", LogLevel.LOG_LEVEL_INFO);
					loginType = LoginType.EMAIL;
					Connect(OnConnectedForEmailSessionLogin);
				}
				else
				{
					Connect(OnConnectedForLogin);
				}

				return LoginState.LOGIN_IN_PROGRESS;
			}
			catch (Exception ex)
			{
				GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				loginError = ErrorType.EXCEPTION;
				return LoginState.ERROR;
			}
		}

		private void OnConnectedForEmailSessionLogin(bool success)
		{
			GluonClient.Instance.OnConnected = null;
			if (!success)
			{
				if (loginError == ErrorType.NO_ERROR)
				{
					loginError = ErrorType.SEND_ERROR;
					loginErrorDescription = "Could not connect to Gluon";
				}
				OnEmailLoginCompleteForLogin(false);
				return;
			}

			// The stored session is authenticated through the device flow, as in AuthenticateDevice.
			AuthenticationState authenticationState = AuthenticateDevice(OnEmailLoginCompleteForLogin);
			if (authenticationState != AuthenticationState.PENDING)
			{
				if (loginError == ErrorType.NO_ERROR)
				{
					loginError = ErrorType.SEND_ERROR;
					loginErrorDescription = "AuthenticateDevicePlayer returned " + authenticationState;
				}
				OnEmailLoginCompleteForLogin(false);
			}
		}

		private void OnConnectForLoginEmailPlayer(bool success)
		{
			GluonClient.Instance.OnConnected = null;
			if (!success)
			{
				if (loginError == ErrorType.NO_ERROR)
				{
					loginError = ErrorType.SEND_ERROR;
					loginErrorDescription = "Could not connect to Gluon";
				}
				callersOnLoginEmail(false);
				return;
			}

			loginEmailFlow.LoginEmailPlayer(loginEmailEmailAddress, loginEmailPassword, callersOnLoginEmail);
		}

		/// <summary>
		/// Authenticated means the connection is open and the server has named the player.
		/// </summary>
		private bool IsAuthenticated()
		{
			return GluonClient.Instance.IsConnected() && !string.IsNullOrEmpty(playerInfo.playerId);
		}

		private bool LogoutEmail(OnLogoutDelegate onLogout)
		{
			try
			{
				Gluon.Instance.loginType = LoginType.NONE;
				GluonClient.Instance.LogMessage("[GluonImpl] Logging out of Email, then disconnecting", LogLevel.LOG_LEVEL_INFO);
				onLogoutEmailInternal = onLogout;
				DisconnectInternal(OnDisconnectedForLogoutEmail);
				return true;
			}
			catch (Exception ex)
			{
				GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				return false;
			}
		}

		private void OnDisconnectedForLogoutEmail()
		{
			GluonClient.Instance.LogMessage("[GluonImpl] OnDisconnectedForLogoutEmail hit, trigger OnLogoutEmail callback", LogLevel.LOG_LEVEL_DEBUG);
			onLogoutEmailInternal();
		}

		// ------------------------------------------------------------------------------------ //

		// Connection

		private void Connect(Action<bool> onConnected)
		{
			GluonClient.Instance.OnConnected = onConnected;
			GluonClient.Instance.Connect();
		}

		/// <summary>
		/// Ends the connection before a log-in of another kind, and for the red/black reset. The game's disconnect
		/// handler is not told: the client closed the connection on purpose.
		/// </summary>
		private void DisconnectInternal(Action onDisconnected)
		{
			GluonClient.Instance.Disconnect();
			if (onDisconnected != null)
			{
				onDisconnected();
			}
		}

		/// <summary>
		/// The red/black reset after the first successful log-in: the connection is closed and the reconnect is
		/// marked done, so the log-in that follows reports to the caller.
		/// </summary>
		private void Reset(Action<bool> onReset)
		{
			try
			{
				GluonClient.Instance.redBlackLoginComplete = true;
				DisconnectInternal(() => onReset(true));
			}
			catch (Exception ex)
			{
				GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				onReset(false);
			}
		}

		public override void Disconnect()
		{
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnect called", LogLevel.LOG_LEVEL_INFO);
			DisconnectInternal(null);
		}

		private void OnDisconnectedByClient(DisconnectReason reason, string description)
		{
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnected by the client (" + reason + "): " + description, LogLevel.LOG_LEVEL_INFO);
			DisconnectInternal(null);
			if (_onDisconnect != null)
			{
				_onDisconnect(reason, description);
			}
		}

		/// <summary>
		/// The server ended the connection: the game's disconnect handler hears of it with the server's description.
		/// </summary>
		private void OnDisconnectedUninitiatedWithDescription(DisconnectReason reason, string description)
		{
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnected by the server (" + reason + "): " + description, LogLevel.LOG_LEVEL_WARN);
			if (_onDisconnect != null)
			{
				_onDisconnect(reason, description);
			}
		}

		// ------------------------------------------------------------------------------------ //

		// Service requests

		public override CustomGameServerMessageMessage CustomGameServerMessage(string requestBody, string cgsServerCode, Action<CustomGameServerMessageMessage> onResponse, float? timeoutInSeconds)
		{
			return Send(new CustomGameServerMessageMessage(), onResponse);
		}

		public override void GetLeaderboardEntriesByRankRange(string leaderboardId, long fromRank, long toRank, EntityType entityType, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new GetLeaderboardEntriesByRankRangeMessage(), onResponse);
		}

		public override void GetLeaderboardEntries(string leaderboardId, List<string> ownerIds, EntityType entityType, Action<GetLeaderboardEntriesMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new GetLeaderboardEntriesMessage(), onResponse);
		}

		public override void SetLeaderboardEntry(LeaderboardEntry entry, Action<SetLeaderboardEntryMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new SetLeaderboardEntryMessage(), onResponse);
		}

		public override void SearchForPlayers(PlayerCredentialType credentialType, List<string> credentials, int maxResults, Action<SearchForPlayersMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new SearchForPlayersMessage(), onResponse);
		}

		public override void GetAttributesForPlayers(List<string> playerIds, List<string> attributeNames, Action<GetAttributesForPlayersMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new GetAttributesForPlayersMessage(), onResponse);
		}

		public override void DeleteAllAttributes(string playerId, Action<DeleteAllAttributesMessage> onResponse)
		{
			Send(new DeleteAllAttributesMessage(), onResponse);
		}

		public override void GetMail(List<string> subjects, bool includeRead, Action<GetMailMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new GetMailMessage(), onResponse);
		}

		public override void MarkMailAsRead(string mailId, Action<MarkMailAsReadMessage> onResponse, float? timeoutInSeconds)
		{
			Send(new MarkMailAsReadMessage(), onResponse);
		}

		/// <summary>
		/// Hands a request to the client, which completes it (unsent, without a connection) and gives it to
		/// onResponse before this returns.
		/// </summary>
		private T Send<T>(T message, Action<T> onResponse) where T : GluonMessage
		{
			GluonClient.Instance.Send(message, onResponse);
			return message;
		}
	}
}
