/*
 * Keeps a single connection flag that is set only when an authentication sequence succeeds, and
 * cleared at every connect attempt and every failure. Initialize hands Gluon the disconnect and
 * exception handlers and subscribes to heartbeats. Connect authenticates once the client connects,
 * after a one-second real-time delay. Failed authentication and thrown exceptions go through
 * Restart, which re-initializes and connects again, as disconnects do unless the reason is a
 * duplicate login. Update pumps Gluon only while the service runs. ResetUser blocks, pumping Gluon
 * itself, until it gets an answer or times out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Services
{		
	/// <summary>
	/// Wraps the Gluon online service: connect, authenticate, reconnect on disconnect or exception,
	/// leaderboards and server messages. The subclass ZenmetorOnOffline turns most of these into
	/// no-ops.
	/// </summary>
	public class ZenmetorOn : Service {
		[Flags]
		public enum State
		{
			/// <summary>
			/// Set, Reset and Has on the wrapper track this one bit.
			/// </summary>
			CONNECTION_ESTABLISHED = 1 << 0,
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.ZenmetorOn");
			}
		}
		/// <summary>
		/// This PlayerPrefs key is written as "True" after the first successful authentication and
		/// never changed afterwards.
		/// </summary>
		public const string GLUON_REGISTER_KEY = "ZenmetorOn.Registered";
		
		/// <summary>
		/// The limit, in real-time seconds, for ResetUser's blocking wait loop.
		/// </summary>
		private const float timeoutS = 5.0f;
		
		public Action OnZenmetorOnDisconnect;
		public Action<Exception, List<StackFrame>> OnZenmetorOnException;
		
		public FlagsWrapper<State> state = new FlagsWrapper<State>();
		/// <summary>
		/// Null until the first heartbeat arrives; each heartbeat also updates the shared server
		/// time.
		/// </summary>
		public DateTime? lastHeartBeatTime { get; private set;}
		
		private String cgsServerCode;
		private String edgeDistribtorUri;
		
		private ActionSequence authenticationOpp;
		
		/// <summary>
		/// Any of ResetUser's callbacks sets this to end its wait loop.
		/// </summary>
		private bool haveAnswer = false;

		public virtual void Initialize(String cgsServerCode, String gameCode, String edgeDistribtorUri)
		{
			Env.crittercism.LeaveBreadcrumb("gluon_init");

			this.cgsServerCode = cgsServerCode;
			this.edgeDistribtorUri = edgeDistribtorUri;
			
			UnityEngine.Debug.Log("DDD: ZenmetorOn Initialize store "+Env.ids.gluonStore);
			
			// ResetUser reads loginType to decide whether to run its own InitGluon and Login.
			Gluon.Instance.loginType = LoginType.NONE;
			
			Gluon.Instance.InitGluon(gameCode, Env.fbWrapper, Handle_GluonLogMessage, Handle_GluonDisconnect,
				Handle_GluonException, edgeDistribtorUri, Env.ids.gluonStore, true, true);
			
			GluonClient.Instance.OnUtcHeartbeat += (currentTime) => {
				lastHeartBeatTime = currentTime;
				Env.serverTime.UpdateServerTime(currentTime);
			};
		}
		
		public virtual void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LoginState loginState = Gluon.Instance.Login((result) => {
				if (result)
					Zenmetor.ContractKiller3.GameMessenger.Get<Zenmetor.ContractKiller3.MessageZenmetorOnConnected>().Send();
				
				LangUtils.InvokeEvent(Handle_AuthenticationResult,result);
			});
			
			// The result may come at once or later. In-progress waits for the Login callback,
			// already-logged-in reports true now, and an error reports false now.
			switch (loginState)
			{
				case LoginState.LOGIN_IN_PROGRESS:
				break;
				
				case LoginState.ALREADY_LOGGED_IN:
					LangUtils.InvokeEvent(Handle_AuthenticationResult,true);
				break;
				
				case LoginState.ERROR:
					LangUtils.InvokeEvent(Handle_AuthenticationResult,false);
				break;
			}
		}

		
		private void Handle_GluonLogMessage(string messageText, zenmetor.Gluon.LogLevel logLevel, int systemId)
		{
			LogLevel level = logLevel;
			switch (level)
			{
				case LogLevel.LOG_LEVEL_DEBUG: break;
				case LogLevel.LOG_LEVEL_INFO:  break;
				case LogLevel.LOG_LEVEL_WARN:  break;
				case LogLevel.LOG_LEVEL_ERROR: break;
			}
		}
		
		private void Handle_GluonDisconnect(DisconnectReason reason, string description)
		{
			Env.crittercism.LeaveBreadcrumb("gluon_disconnected");

			// A duplicate login is detected by matching the description text. The popup flag means
			// only one popup is raised: a dialog if the game is loaded, otherwise the
			// account-conflict popup.
			if(description != null && (description.Contains("Player is already logged in. Closing") || description.Contains("Player is already present in system."))){
				if (!CustomAndroidUtils.networkSignInErrorPopupShowing){
					UnityEngine.Debug.LogError("DDD: ZenmetorOn.Handle_GluonDisconnect -> "+description);
					if(CustomAndroidUtils.isGameLoaded){
						StandardDialog.CreateOK("User Already Signed In",
							"User is already signed in from a different device.",
							ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution
						);
					}else{
						EnvComponent.Instance.UserAccountConflictPopup();
					}
					CustomAndroidUtils.networkSignInErrorPopupShowing = true;
				} 
			}

			// Subscribers hear about every disconnect, duplicate logins included.
			LangUtils.InvokeEvent(OnZenmetorOnDisconnect);
			if (description != null) {
				// A duplicate login becomes a restart-type error sent to the watchdog and is not
				// reconnected. Any other description, or none at all, triggers Connect.
				if (description.IndexOf("Player is already present") != -1 || description.IndexOf("Player is already logged in") != -1) {
					NetworkErrorDesc err = new NetworkErrorDesc();
					err.caption = "Duplicate players";
					err.message = "Player is already present";
					err.dialogType = Zenmetor.ContractKiller3.ErrorDialogType.Restart;
					err.printoutUI = "Player is already present";
					Env.networkWatchdog.ErrorDispatch(err);
				}
				else
				{
					Connect();
				}
			}
			else
			{
				Connect();
			}
		}
		
		private void Handle_GluonException(Exception ex, List<StackFrame> stackFrames)
		{
			Env.crittercism.LeaveBreadcrumb("gluon_throws");
			
			LangUtils.InvokeEvent(OnZenmetorOnException,ex,stackFrames);
			// Every exception from Gluon leads to a full re-initialize and reconnect.
			ReConnect();
		}
		
		public override void Update () 
		{
			base.Update();
			
			// Gluon is pumped only while the service is Running, so no callbacks arrive otherwise.
			if (srvState == SrvState.Running) {
				Gluon.Instance.Think();
			}

        }
		
		public virtual CustomGameServerMessageMessage SendCGSMessage(String requestBody, float timeOut) 
		{
			return (Gluon.Instance.CustomGameServerMessage(requestBody, cgsServerCode, 
				(msg) => 
				{
				}, 
				timeOut==0 ? Env.netflow.GetOperationTimeout(OperationCode.ZenmetorOnCGSMessage) : timeOut));
		}
		
		public virtual void GetLeaderboardEntriesByRankRange(String leaderboardZenmetorOnId, Int64 from, Int64 to, EntityType leaderboardType, 
			Action<GetLeaderboardEntriesByRankRangeMessage> onResponse)
		{
			Gluon.Instance.GetLeaderboardEntriesByRankRange(leaderboardZenmetorOnId, from, to, leaderboardType,
			(msg)=>{
				///Add delay to get leaderboard after set score
				WaitForSecondsOperation op = new WaitForSecondsOperation(1,null);
			  	op.finished+=()=>{
			    	// onResponse fires only after the one-second operation finishes, with the
			    	// message captured from the server reply.
			    	LangUtils.InvokeEvent(onResponse,msg);
			    	};
			},
			Env.netflow.GetOperationTimeout(OperationCode.ZenmetorOnLBEntriesByRankRange));
		}

		public void GetLeaderboardPlayerEntry(String leaderboardZenmetorOnId, Action<GetLeaderboardEntriesMessage> onResponse)
		{
		    // The player entry and the two clan helpers all go through GetLeaderboardEntries, with
		    // the player helper using the current player id.
		    GetLeaderboardEntries(leaderboardZenmetorOnId, new List<string>() { Gluon.Instance.playerInfo.playerId}, onResponse);
		}

		public void GetLeaderboardClanEntry(String leaderboardZenmetorOnId, String clanName, Action<GetLeaderboardEntriesMessage> onResponse)
		{
			GetLeaderboardEntries(leaderboardZenmetorOnId, new List<string>() { clanName}, onResponse);
		}

		public void GetLeaderboardClanEntries(String leaderboardZenmetorOnId, List<String> clanNames, Action<GetLeaderboardEntriesMessage> onResponse)
		{
			GetLeaderboardEntries(leaderboardZenmetorOnId, clanNames, onResponse);
		}

		protected virtual void GetLeaderboardEntries(String leaderboardZenmetorOnId, List<String> ownerIds, Action<GetLeaderboardEntriesMessage> onResponse)
		{
		  // The owner type sent is PLAYER for every caller of this method.
		  Gluon.Instance.GetLeaderboardEntries(leaderboardZenmetorOnId, ownerIds, EntityType.PLAYER,
			(msg)=>{
			    //Add delay to get leaderboard after set score
			    WaitForSecondsOperation op = new WaitForSecondsOperation(1,null);
			    op.finished+=()=>{
			    	LangUtils.InvokeEvent(onResponse,msg);
			    	};
			}, 
			Env.netflow.GetOperationTimeout(OperationCode.ZenmetorOnLBPlayerEntry));
		}
		
		public virtual void SetLeaderboardPlayerEntry(String leaderboardZenmetorOnId, Int64 score, Action<SetLeaderboardEntryMessage> onResponse)
		{
			Gluon.Instance.SetLeaderboardEntry(new LeaderboardEntry(leaderboardZenmetorOnId, Gluon.Instance.playerInfo.playerId, score), 
				(msg)=>{
					LangUtils.InvokeEvent(onResponse,msg); 
				}, null);
		}
		
		private void Authenticate()
		{
			Env.crittercism.LeaveBreadcrumb("gluon_auth");
			if (authenticationOpp != null)
			{
				// Any pending authentication sequence is ended, so only one runs at a time.
				authenticationOpp.Terminate();
			}
			
			GameAction[] actionsLine = new GameAction[] 
			{
				new ActionDelayRealtimeSec(1.0f),
				new Authentication(
				() => 
				{
					// Success sets the flag, records registration, resets the network watchdog and
					// drops the sequence reference.
					state.Set(State.CONNECTION_ESTABLISHED);

					RegisterIfNotYet();
					
					Env.networkWatchdog.Reset();
					
					authenticationOpp = null;
				},
				() => 
				{
					// Both failure callbacks clear the flag and restart the connection, which
					// re-enters Authenticate once connected.
					state.Reset(State.CONNECTION_ESTABLISHED);
					authenticationOpp = null;
					ReConnect();
				}, 
				() => 
				{
					state.Reset(State.CONNECTION_ESTABLISHED);
					authenticationOpp = null;
					ReConnect();
				}
				)
			};
				
				authenticationOpp = new ActionSequence(actionsLine);
				authenticationOpp.Start();
		}
	
		private void RegisterIfNotYet()
		{
			var registerKey = PlayerPrefs.GetString(GLUON_REGISTER_KEY, String.Empty);
			// The empty default means the key was never written, so registration is recorded only
			// once.
			if (registerKey == String.Empty)
			{
                PlayerPrefs.SetString(GLUON_REGISTER_KEY, "True");
                PlayerPrefs.Save();
			}
		}			

		public void Connect()
		{
			Env.crittercism.LeaveBreadcrumb("gluon_connct");
			
			// The flag is cleared first, so IsConnectionEstablished reports false for the whole
			// attempt.
			state.Reset(State.CONNECTION_ESTABLISHED);
			if (Env.Online) {
				// A client that is not connected connects and authenticates from OnConnected. An
				// already connected client is disconnected instead, and this call does not
				// authenticate.
				if(!GluonClient.Instance.IsConnected()){
					GluonClient.Instance.OnConnected = s => Authenticate();
					GluonClient.Instance.Connect();
				}else{
					GluonClient.Instance.Disconnect();
				}

				
				
			}
			else
			{
				// When Env is offline, authentication runs without a Gluon connection.
				Authenticate();
			}
		}
		
		public void ReConnect()
		{
			Env.crittercism.LeaveBreadcrumb("gluon_restart");
			Restart();
		}
		
		
		public bool IsConnectionEstablished()
		{
			return state.Has(State.CONNECTION_ESTABLISHED);
		}
		
		public void Restart()
		{
			// Restart uses the codes from Env.ids and the edge URI stored by the last Initialize.
			Initialize(Env.ids.cgsCode, Env.ids.gameCode, edgeDistribtorUri);
			Connect();
		}
		
		private void Log(String message)
		{
		}

		private void ResetGluonUser()
		{
			// Deletes every attribute of the current player, and the reply ends ResetUser's wait.
			Gluon.Instance.DeleteAllAttributes(Gluon.Instance.playerInfo.playerId, (deleteAllAttributesMessage =>
			{
				haveAnswer = true;
				Log("Response succeeded: " + deleteAllAttributesMessage.succeeded);

			}));
		}
		
		public virtual void ResetUser()
		{
			Log("Starting");
			
			haveAnswer = false;

			var t = Time.realtimeSinceStartup;
			// With no login yet, Gluon is initialized with handlers that end the wait on an error
			// log, a disconnect or an exception. It then logs in and, on success, deletes the
			// attributes.
			if (Gluon.Instance.loginType == LoginType.NONE)
			{
				Gluon.Instance.InitGluon(Env.ids.gameCode, null, (messageText, logLevel, systemId) =>
				{
					if (logLevel == LogLevel.LOG_LEVEL_ERROR)
					{
						Log(messageText);
						haveAnswer = true;
					}
				}, (reason, description) =>
				{
					Log("Disconnected: " + reason + ", description = " + description);
					haveAnswer = true;
				}, (exception, stackTrace) =>
				{
					var sb = new System.Text.StringBuilder();
					foreach (var frame in stackTrace)
						sb.AppendLine(frame.ToString());

					Log("Network error: " + exception.Message + ", stackTrace: " + sb);
					haveAnswer = true;
				}, edgeDistribtorUri);

				Gluon.Instance.Login((success) =>
				{
					if (!success)
					{
						Log("Auth error");
						haveAnswer = true;
					}
					else
					{
						ResetGluonUser();
					}
				});
			}
			else
			{
				ResetGluonUser();
			}
			
			// This loop blocks the calling thread, pumping Think until an answer arrives or 5
			// real-time seconds pass.
			while (!haveAnswer)
			{
				Gluon.Instance.Think();

				if (Time.realtimeSinceStartup - t >= timeoutS)
				{
					Log("Timeout");
					break;
				}
			}
		}

		public void Shutdown()
		{
			Gluon.Instance.Disconnect();
		}
	}

	/// <summary>
	/// The leaderboard, Connect and ResetUser methods are inherited unchanged and still call Gluon;
	/// with Update overridden, Gluon is never pumped each frame.
	/// </summary>
	public class ZenmetorOnOffline : ZenmetorOn
	{
		public override void Initialize(String cgsServerCode, String gameCode, String edgeDistribtorUri)
		{

		}

		public override void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			// Reports success immediately, without logging in or sending the connected message.
			LangUtils.InvokeEvent(Handle_AuthenticationResult,true);
		}

		public override void Update()
		{

		}

		public override CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
		{
			// Callers get null instead of a message object.
			return null;
		}
	}
}
