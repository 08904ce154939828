using System;
using System.Collections.Generic;
using System.Diagnostics;
using zenmetor.CGS;
using zenmetor.CGS.Internal.Network;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The maker's cloud client: the log-in to the game's online service (by device, Facebook or e-mail), the
	/// logged-in player's identity, and the service's requests (leaderboards, player search and attributes, mail,
	/// push tokens, the game server's custom messages). GluonImpl is the client; Instance is the one of the game.
	/// The game reaches it through Services.ZenmetorOn (Env.gluon), which an offline build replaces.
	/// </summary>
	public abstract class Gluon
	{
		public delegate void LogMessageHandler(string messageText, LogLevel logLevel, int systemId);

		public delegate void DisconnectHandler(DisconnectReason reason, string description);

		public delegate void ExceptionHandler(Exception exception, List<StackFrame> stackFrames);

		private static Gluon _instance;

		public static Gluon Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GluonImpl();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The logged-in player; its fields are empty until a log-in fills them, and Logout empties them.
		/// </summary>
		public PlayerInfo playerInfo = new PlayerInfo();

		public string loginId;
		public string zenmetorId;
		public string session;
		public string lastLoginType = string.Empty;
		public LoginType loginType;

		/// <summary>
		/// Why the last log-in call failed; NO_ERROR while it has not.
		/// </summary>
		public ErrorType loginError;
		public string loginErrorDescription = string.Empty;

		/// <summary>
		/// Sets the client up before any log-in; called again on every restart of the service. The handlers hear of
		/// the client's log, of a lost connection and of the exceptions it catches. useRedBlack makes a log-in
		/// reconnect once after it succeeds (the red/black route); newLoginMethod identifies the device by its
		/// Android id instead of the engine's device id.
		/// </summary>
		public abstract void InitGluon(string gameCode, IFacebookWrapper facebook, LogMessageHandler onLogMessage,
			DisconnectHandler onDisconnect, ExceptionHandler onException, string edgeDistributorUri, string store = null,
			bool useRedBlack = false, bool newLoginMethod = false);

		/// <summary>
		/// Connects and logs the player in the way of the last run (device, or the stored social log-in).
		/// </summary>
		public abstract LoginState Login(Action<bool> onLogin);

		public abstract bool Logout(OnLogoutDelegate onLogout);

		public abstract LoginState LoginFacebookPlayer(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete);

		public abstract LoginState RegisterFacebook(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete);

		public abstract LoginState AssociateFacebookToAdditionalPlayer(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete);

		public abstract string GetFacebookName();

		public abstract LoginState LoginEmailPlayer(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete);

		public abstract void ChangeNickName(string currentName, string proposedName, AuthenticatePlayerFlow.OnChangedNickName onChangedNickName, float? timeoutInSeconds);

		/// <summary>
		/// Pumps the client; the game calls it every frame while the service runs.
		/// </summary>
		public abstract void Think();

		public abstract void Disconnect();

		public abstract DateTime? GetUtcTime();

		public abstract void RegisterCGSType(Type type);

		public abstract void RegisterPushNotification(string pushNotificationToken, List<string> tags, RegisterPushNotificationTokenMessage.OnResponse onRegisterPushNotification, float? timeoutInSeconds);

		public abstract CustomGameServerMessageMessage CustomGameServerMessage(string requestBody, string cgsServerCode, Action<CustomGameServerMessageMessage> onResponse, float? timeoutInSeconds);

		public abstract void GetLeaderboardEntriesByRankRange(string leaderboardId, long fromRank, long toRank, EntityType entityType, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse, float? timeoutInSeconds);

		public abstract void GetLeaderboardEntries(string leaderboardId, List<string> ownerIds, EntityType entityType, Action<GetLeaderboardEntriesMessage> onResponse, float? timeoutInSeconds);

		public abstract void SetLeaderboardEntry(LeaderboardEntry entry, Action<SetLeaderboardEntryMessage> onResponse, float? timeoutInSeconds);

		public abstract void SearchForPlayers(PlayerCredentialType credentialType, List<string> credentials, int maxResults, Action<SearchForPlayersMessage> onResponse, float? timeoutInSeconds);

		public abstract void GetAttributesForPlayers(List<string> playerIds, List<string> attributeNames, Action<GetAttributesForPlayersMessage> onResponse, float? timeoutInSeconds);

		public abstract void DeleteAllAttributes(string playerId, Action<DeleteAllAttributesMessage> onResponse);

		/// <summary>
		/// Reads the player's mailbox: the mails of the given subjects, the read ones too when includeRead is set.
		/// </summary>
		public abstract void GetMail(List<string> subjects, bool includeRead, Action<GetMailMessage> onResponse, float? timeoutInSeconds);

		public abstract void MarkMailAsRead(string mailId, Action<MarkMailAsReadMessage> onResponse, float? timeoutInSeconds);
	}
}
