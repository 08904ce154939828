/*
 * Runs the player login, registration, Facebook association and logout flows for the Gluon client,
 * plus passthroughs for nickname changes, push tokens, CGS type registration and server time. Most
 * flows are asynchronous chains. A public entry point checks loginType and resets or records
 * loginError and loginErrorDescription. It stores the caller's delegate in a field, then
 * disconnects or connects, and each callback continues into a flow object whose own callback
 * finally invokes that stored delegate. The login path first passes through a Reset and a second
 * Login while GluonClient.Instance.redBlackLoginComplete is false. Several handlers write an error
 * only when loginError is still NO_ERROR, so the first recorded error is the one reported.
 */
using System;
using System.Collections.Generic;
using ADebugUtils;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using zenmetor.Gluon.Internal;
using GD = System.Diagnostics.GlobalDebug;



using zenmetor.CGS;
using zenmetor.CGS.Internal;
using zenmetor.CGS.Internal.Network;


namespace zenmetor.Gluon
{
	public sealed partial class GluonImpl : Gluon
	{
        // ------------------------------------------------------------------------------------ //
        // Login
        //
        // CGS requires that all players are authenticated before making CG service requests.
        // This is as a result of all CGS request being proxied through client code.  As a 
        // result no CGS request will succeed until the player has been authenticated.
        //
        // Multiple authentication flows are supported Gluon Social credentials, Facebook and Android.
        // ------------------------------------------------------------------------------------ //

        private void OnConnectedForLogin(bool success)
        {
            // Unhooks this handler from GluonClient.Instance.OnConnected before acting on the
            // result, so it is not called again for a later connection.
            GluonClient.Instance.OnConnected = null;
            if (!success)
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Failed to connect to Edge", LogLevel.LOG_LEVEL_DEBUG);
                // An error recorded earlier while connecting is kept; the generic SEND_ERROR text
                // is used only when nothing more specific exists.
                if (loginError == ErrorType.NO_ERROR)
                {
                    loginError = ErrorType.SEND_ERROR;
                    loginErrorDescription = "Could not connect to Gluon";
                }
                InvokeOnLoginDelegateFail();
            }
            else
            {
                if (!string.IsNullOrEmpty(session))
                    GluonClient.Instance.LogMessage("[GluonImpl] Connected (for Login), SessionId exists, so we'll AuthenticateSession", LogLevel.LOG_LEVEL_DEBUG);
                else
                    GluonClient.Instance.LogMessage("[GluonImpl] Connected (for Login), LastLoginType not set, so we'll just AuthenticateDevice", LogLevel.LOG_LEVEL_DEBUG);

                // Both branches reach device authentication; the session check here only chooses
                // the log message.
                AuthenticateDeviceForLogin();
            }
        }

        private void AuthenticateDeviceForLogin()
        {
            // Only PENDING means the request went out and OnDeviceAuthenticatedForLogin will
            // report the result later. Any other state, such as ALREADY_AUTHENTICATED or ERROR, is
            // failed here at once.
            AuthenticationState authenticationState = AuthenticateDevice(OnDeviceAuthenticatedForLogin);
            if (authenticationState == AuthenticationState.PENDING)
            {
                GluonClient.Instance.LogMessage("[GluonImpl] AuthenticatePlayer in-progress", LogLevel.LOG_LEVEL_DEBUG);
            }
            else
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Authentication error before sending request: " + authenticationState, LogLevel.LOG_LEVEL_DEBUG);
                if (loginError == ErrorType.NO_ERROR)
                {
                    loginError = ErrorType.SEND_ERROR;
                    // Example: an exception inside AuthenticateDevice yields the description
                    // "AuthenticateDevicePlayer returned ERROR".
                    loginErrorDescription = "AuthenticateDevicePlayer returned " + authenticationState;
                }
                InvokeOnLoginDelegateFail();
            }
        }

        private void OnDeviceAuthenticatedForLogin(bool success)
        {
            GluonClient.Instance.LogMessage("[GluonImpl] AuthenticatePlayer (for Login) callback hit, with 'success': " + success, LogLevel.LOG_LEVEL_DEBUG);
            if (success)
            {
                InvokeOnLoginDelegateSuccess();
            }
            else
            {
                // On INVALID_SESSION the whole Login is restarted with the same caller delegate.
                // If that restart does not report LOGIN_IN_PROGRESS, no later callback is
                // expected, so the caller is failed immediately.
                if (loginError == ErrorType.INVALID_SESSION)
                {
                    GluonClient.Instance.LogMessage("[GluonImpl] Invalid Session hit, trying to login again (with the session now wiped from PlayerPrefs)...", LogLevel.LOG_LEVEL_DEBUG);

                    LoginState loginState = Login(callersOnLogin);
                    if (loginState != LoginState.LOGIN_IN_PROGRESS)
                    {
                        InvokeOnLoginDelegateFail();
                    }
                }
                else
                {
                    InvokeOnLoginDelegateFail();
                }
            }
        }

        private void OnFacebookLoginCompleteForLogin(bool success)
        {
            GluonClient.Instance.LogMessage("[GluonImpl] LoginFacebook (for Login) callback hit, with 'success': " + success, LogLevel.LOG_LEVEL_DEBUG);
            if (success)
            {
                // Login was successful, let's tell our delegate for OnLogin's Login, 
                // so the Api user can be notified
                InvokeOnLoginDelegateSuccess();
            }
            else
            {
                // These errors are about reaching or using the service, not about the Facebook
                // credentials. The player is reset to LoginType.NONE and failed, and the stored
                // LastLoginType and Session are left in place.
                if (loginError == ErrorType.SEND_ERROR ||
                    loginError == ErrorType.TIMEOUT ||
                    loginError == ErrorType.EMPTY_EDGELB_RESPONSE ||
                    loginError == ErrorType.SERVER_MAINTENANCE ||
                    loginError == ErrorType.OUT_OF_SERVICE ||
                    loginError == ErrorType.UPDATE_REQUIRED ||
                    loginError == ErrorType.INVALID_REGION ||
                    loginError == ErrorType.UNKNOWN_EDGELB_RESPONSE)
                {
                    loginType = LoginType.NONE;
                    InvokeOnLoginDelegateFail();
                }
                else
				{
					// Any other failure is treated as unusable stored credentials, so the
					// persisted last login type and session are wiped.
					GluonClient.Instance.LogMessage("[GluonImpl] Deleting LastLoginType from PlayerPrefs", LogLevel.LOG_LEVEL_DEBUG);
                	if (PlayerPrefs.HasKey("LastLoginType"))
                    	PlayerPrefs.DeleteKey("LastLoginType");

	                if (PlayerPrefs.HasKey("Session"))
	                    PlayerPrefs.DeleteKey("Session");

	                // Flushes the deletions so they hold even if the app exits before Unity's next
	                // automatic save.
	                PlayerPrefs.Save();

	                // Clears the in-memory copies as well, so a following AuthenticateDevice or
	                // OnConnectedForLogin sees no session.
	                lastLoginType = string.Empty;
	                session = string.Empty;

	                // If we are not registered...
	                if (loginType == LoginType.NONE)
	                {
                    	// With loginType still NONE, the stored credentials are cleared and the
                    	// caller is told the login succeeded. That success still goes through the
                    	// red/black reset in InvokeOnLoginDelegateSuccess.
                    	InvokeOnLoginDelegateSuccess();
	                }
	                else
	                {
                    	// A player who had a login type falls back to a fresh device
                    	// authentication. Its result reaches the caller through
                    	// OnDeviceAuthenticatedForLogin.
                    	loginType = LoginType.NONE;
                    	AuthenticateDeviceForLogin();
	                }
				}
            }
        }

        private void OnEmailLoginCompleteForLogin(bool success)
        {
            GluonClient.Instance.LogMessage("[GluonImpl] LoginEmail (for Login) callback hit, with 'success': " + success, LogLevel.LOG_LEVEL_DEBUG);
            if (success)
            {
                // Login was successful, let's tell our delegate for OnLogin's Login, 
                // so the Api user can be notified
                InvokeOnLoginDelegateSuccess();
            }
            else
            {
                // Same split as the Facebook callback: service-level errors fail without touching
                // storage, and every other error clears the stored login and then succeeds or
                // falls back to device authentication.
                if (loginError == ErrorType.SEND_ERROR ||
                    loginError == ErrorType.TIMEOUT ||
                    loginError == ErrorType.EMPTY_EDGELB_RESPONSE ||
                    loginError == ErrorType.SERVER_MAINTENANCE ||
                    loginError == ErrorType.OUT_OF_SERVICE ||
                    loginError == ErrorType.UPDATE_REQUIRED ||
                    loginError == ErrorType.INVALID_REGION ||
                    loginError == ErrorType.UNKNOWN_EDGELB_RESPONSE)
                {
                    loginType = LoginType.NONE;
                    InvokeOnLoginDelegateFail();
                }
                else
				{
					GluonClient.Instance.LogMessage("[GluonImpl] Deleting LastLoginType from PlayerPrefs", LogLevel.LOG_LEVEL_DEBUG);
                	if (PlayerPrefs.HasKey("LastLoginType"))
                    	PlayerPrefs.DeleteKey("LastLoginType");

	                if (PlayerPrefs.HasKey("Session"))
	                    PlayerPrefs.DeleteKey("Session");

	                PlayerPrefs.Save();

	                lastLoginType = string.Empty;
	                session = string.Empty;

	                if (loginType == LoginType.NONE)
	                {
                    	InvokeOnLoginDelegateSuccess();
	                }
	                else
	                {
	                    loginType = LoginType.NONE;
	                    AuthenticateDeviceForLogin();
	                }
				}
            }
        }
        
        /// <summary>
        /// Continues the red/black cycle started by InvokeOnLoginDelegateSuccess after the
        /// connection state has been reset.
        /// </summary>
        private void OnResetForRedBlackConnection(bool success)
        {
            if (success)
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Reset success, now re-connect login flow with red/black", LogLevel.LOG_LEVEL_DEBUG);
                // The second Login ends in InvokeOnLoginDelegateSuccess again; the caller hears
                // success only once redBlackLoginComplete is true at that point.
                LoginState loginState = Login(callersOnLogin);
                if (loginState != LoginState.LOGIN_IN_PROGRESS)
                {
                    InvokeOnLoginDelegateFail();
                }
            }
            else
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Reset failed, set error details and return developer callback...", LogLevel.LOG_LEVEL_DEBUG);
                if (loginError == ErrorType.NO_ERROR)
                {
                    loginError = ErrorType.SEND_ERROR;
                    // Written only when no earlier error exists, so the caller sees the first
                    // failure rather than this generic one.
                    loginErrorDescription = "Connection reset failed after login trying to re-connect with red/black";
                }
                InvokeOnLoginDelegateFail();
            }
        }

        private void InvokeOnLoginDelegateSuccess()
        {
            GluonClient.Instance.LogMessage("[GluonImpl] Invoking developer delegate for OnLogin, notifying of success", LogLevel.LOG_LEVEL_DEBUG);
            // The first successful login of a session does not reach the caller. It triggers Reset
            // and a second Login. Logout sets this flag back to false, so every login after a
            // logout repeats the cycle.
            if (GluonClient.Instance.redBlackLoginComplete == false)
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Completed initial loign - Resetting login state and reconnecting to Gluon for red/black support", LogLevel.LOG_LEVEL_DEBUG);
                Reset(OnResetForRedBlackConnection);
            }
            else
            {
                callersOnLogin(true);
            }
        }

        private void InvokeOnLoginDelegateFail()
        {
            GluonClient.Instance.LogMessage("[GluonImpl] Invoking developer delegate for OnLogin, notifying of error",LogLevel.LOG_LEVEL_DEBUG);
            // Reports failure to the delegate stored for the current Login. Callers set loginError
            // beforehand when there is one to report.
            callersOnLogin(false);
        }
                
        /// <summary>
        /// Returns PENDING only when authenticatePlayerFlow accepted the request; only then will
        /// onAuthenticated be called. Exceptions are logged and mapped to ERROR, which callers
        /// treat like any other non-PENDING failure.
        /// </summary>
        private AuthenticationState AuthenticateDevice(AuthenticatePlayerFlow.OnAuthenticated onAuthenticated)
        {
            try
            {
               // Debug builds only: logs the stored "udid" preference ("Error" when absent),
               // Unity's device identifier and the Android ID.
               if (UnityEngine.Debug.isDebugBuild)
                {
                    ADebug.LogError("DDD: Info -> PlayerPrefs udid = " + PlayerPrefs.GetString("udid", "Error"));
                    ADebug.LogError("DDD: Info -> deviceUniqueIdentifier = " + SystemInfo.deviceUniqueIdentifier);
                    ADebug.LogError("DDD: Info -> AndroidID = " + AJavaTools.DeviceInfo.GetAndroidID());
                }

                // An already authenticated player gets ALREADY_AUTHENTICATED. Because that is not
                // PENDING, every caller in this class treats it as a failure.
                if (IsAuthenticated())
                {
                    GluonClient.Instance.LogMessage("[GluonImpl] AuthenticateDevice called when already authenticated", LogLevel.LOG_LEVEL_WARN);
                    return AuthenticationState.ALREADY_AUTHENTICATED;
                }
                else
                {
                    if (!string.IsNullOrEmpty(Gluon.Instance.session))
                        GluonClient.Instance.LogMessage("[GluonImpl] Authenticating Session (via device flow)...", LogLevel.LOG_LEVEL_INFO);
                    else
                        GluonClient.Instance.LogMessage("[GluonImpl] Authenticating device...", LogLevel.LOG_LEVEL_INFO);
                    
					// A stored mZenmetorOnID is preferred as the login id. Otherwise the Unity
					// device identifier is used and written back, so later calls in this process
					// send the same id.
					_loginId = ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID;
					if (string.IsNullOrEmpty(_loginId))
					{
						if (ASocial_Wrapper.Instance != null)
						{
							_loginId = !string.IsNullOrEmpty(ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID) ? ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID : UnityEngine.SystemInfo.deviceUniqueIdentifier;
							// udid is set to the same value as _loginId and is used only for the
							// debug log line below.
							string udid = !string.IsNullOrEmpty(ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID) ? ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID : UnityEngine.SystemInfo.deviceUniqueIdentifier;
                            ADebug.Log("DDD: Set udid to " + udid);
						}
						else
						{
							_loginId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
						}
						
						ASocial_Wrapper.Instance.AndroidGameServices.mZenmetorOnID = _loginId;
					}

					GluonClient.Instance.LogMessage("[GluonImpl] loginId: " + _loginId, LogLevel.LOG_LEVEL_INFO);

					_password = "password";
					
					// _deviceId is computed once and reused afterwards. The Facebook flows below
					// overwrite it each time they start.
					if (string.IsNullOrEmpty(_deviceId))
					{
						_deviceId = getDeviceIdentifier();
						GluonClient.Instance.LogMessage("[GluonImpl] deviceId: " + _deviceId, LogLevel.LOG_LEVEL_INFO);
					}
					
					// The flow's state is returned unchanged. PENDING is the only value that
					// promises a later callback.
					return authenticatePlayerFlow.AuthenticateDevice(onAuthenticated);
                }
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);

                return AuthenticationState.ERROR;
            }
        }


        /// <summary>
        /// Clears the identity and the persisted login keys first, then logs out according to
        /// loginType. The logout delegate runs after the disconnect, except for unrecognised login
        /// types, where it runs synchronously.
        /// </summary>
        public override bool Logout(OnLogoutDelegate onLogout)
        {
            GluonClient.Instance.LogMessage("[GluonImpl] Logout called, need to log out of: " + loginType, LogLevel.LOG_LEVEL_INFO);
            GluonClient.Instance.LogMessage("[GluonImpl] Resetting Instance variables and PlayerPrefs", LogLevel.LOG_LEVEL_DEBUG);
            // Because loginId and session become null, calls such as RegisterPushNotification send
            // a null id until the next login.
            Gluon.Instance.zenmetorId = null;
            Gluon.Instance.loginId = null;
            Gluon.Instance.playerInfo.nickName = null;
            Gluon.Instance.playerInfo.playerId = null;
            Gluon.Instance.session = null;

            Gluon.Instance.lastLoginType = string.Empty;

            // Forces the next successful login through the red/black Reset and re-Login cycle
            // again.
            GluonClient.Instance.redBlackLoginComplete = false;

            // The stored GluonLoginId is removed only for email or Facebook logins, so a device
            // login keeps it for RegisterFacebook and AssociateFacebookToAdditionalPlayer.
            if (Gluon.Instance.loginType == LoginType.EMAIL || Gluon.Instance.loginType == LoginType.FACEBOOK)
                PlayerPrefs.DeleteKey("GluonLoginId");
            if (PlayerPrefs.HasKey("LastLoginType"))
                PlayerPrefs.DeleteKey("LastLoginType");
            if (PlayerPrefs.HasKey("Session"))
                PlayerPrefs.DeleteKey("Session");
            if (PlayerPrefs.HasKey("PlayerId"))
                PlayerPrefs.DeleteKey("PlayerId");
            PlayerPrefs.Save();

            // FACEBOOK and EMAIL hand off to their own logout. NONE disconnects and reports
            // through OnDisconnectedForLogout. Any other type calls onLogout at once without
            // disconnecting.
            if (loginType == LoginType.FACEBOOK)
                return LogoutFacebook(onLogout);
            else if (loginType == LoginType.EMAIL)
                return LogoutEmail(onLogout);
            else if (loginType == LoginType.NONE)
            {
                try
                {
                    Gluon.Instance.loginType = LoginType.NONE;
                    // Stored before disconnecting because OnDisconnectedForLogout reads the field
                    // rather than a captured argument.
                    callersOnLogout = onLogout;
                    DisconnectInternal(OnDisconnectedForLogout);
                    // true means the disconnect was started, not that it has finished; completion
                    // is signalled through onLogout.
                    return true;
                }
                catch (Exception ex)
                {
                    GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                    return false;
                }
            }
            else
            {
                onLogout();
                return true;
            }
        }

        private void OnDisconnectedForLogout()
        {
            GluonClient.Instance.LogMessage("[GluonImpl] OnDisconnectedForLogout hit, trigger OnLogout callback", LogLevel.LOG_LEVEL_DEBUG);
            callersOnLogout();
        }

		/// <summary>
		/// newLoginMethod picks the Android ID from CommonAndroidPlugin; otherwise Unity's
		/// deviceUniqueIdentifier is used. Callers treat an empty result as "no id".
		/// </summary>
		private string getDeviceIdentifier()
		{
			string id = "";

			if(newLoginMethod)
			{
				id = CommonAndroidPlugin.GetAndroidId();
			}
			else
			{
				id = UnityEngine.SystemInfo.deviceUniqueIdentifier;
			}

			return id;
		}
        
        public override void ChangeNickName(string currentName, string proposedName, AuthenticatePlayerFlow.OnChangedNickName onChangedNickName, float? timeoutInSeconds)
        {
            try
            {
                // A null name returns without calling onChangedNickName, so the caller gets no
                // response at all.
                if (currentName == null || proposedName == null)
                    return;
                
                // The disconnect handler is attached to the flow again before each request, so an
                // unexpected disconnect during the change still reaches this class.
                authenticatePlayerFlow.onDisconnectedWithDescription = OnDisconnectedUninitiatedWithDescription;
                authenticatePlayerFlow.ChangeNickName(currentName, proposedName, onChangedNickName, timeoutInSeconds);
            }
            catch(Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
            }
        }

        // ------------------------------------------------------------------------------------ //

        // Push Notifications

        public override void RegisterPushNotification(string pushNotificationToken, List<string> tags, RegisterPushNotificationTokenMessage.OnResponse onRegisterPushNotification, float? timeoutInSeconds)
        {
            // Uses the current loginId, which Logout sets to null.
            GluonInternal.RegisterPushNotificationToken(Gluon.Instance.loginId, pushNotificationToken, tags, onRegisterPushNotification, timeoutInSeconds);
        }

        // ------------------------------------------------------------------------------------ //

        // CGS


        public override void RegisterCGSType(Type type)
        {
            try
            {
                // type.Name is read before mapping, so a null type throws here and is only logged.
                GluonClient.Instance.LogMessage("[GluonImpl] Registered CGS type: " + type.Name, LogLevel.LOG_LEVEL_INFO);
                GluonClient.Instance.MapTypeToAssembly(type);
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
            }
        }

        public void OnUtcHeartbeat(DateTime currentTime)
        {
            try
            {
                // Keeps the server's reported time together with the local clock reading when it
                // arrived. Note that DateTime.Now is local time, not UTC.
                lastServerTime = currentTime;
                lastHeartbeatResponseTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
            }
        }

        public override DateTime? GetUtcTime()
        {
            try
            {
                // Returns currentUtc; any exception is logged and turned into null.
                return currentUtc;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                return null;
            }
        }

        // ------------------------------------------------------------------------------------ //

        // Facebook


        // Server calls

        private bool IsLoggedInToFacebook()
        {
            try
            {
                // Decided purely from loginType; no call is made to Facebook.
                if (loginType == LoginType.FACEBOOK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                return false;
            }
        }

        public override string GetFacebookName()
        {
            try
            {
                GluonClient.Instance.LogMessage("[GluonImpl] Getting Facebook Name...", LogLevel.LOG_LEVEL_INFO);
                // Returns null rather than asking loginFacebookFlow when the current login is not
                // a Facebook one.
                if (!IsLoggedInToFacebook())
                    return null;
               
                return loginFacebookFlow.GetFacebookName();
            }
            catch(Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                return null;
            }

        }

        public override LoginState LoginFacebookPlayer(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
        {
            try
            {
                // A Facebook login is allowed only from LoginType.NONE; any other type must log
                // out first.
                if (loginType != LoginType.NONE)
                {
                    loginError = ErrorType.ALREADY_LOGGED_IN;
                    loginErrorDescription = "Already Logged in with: " + loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }

                // Errors are cleared only after the ALREADY_LOGGED_IN check, so that rejection
                // stays visible. From here the "first error wins" checks start from NO_ERROR.
                Gluon.Instance.loginError = ErrorType.NO_ERROR;
                Gluon.Instance.loginErrorDescription = string.Empty;

                // authenticatePlayerFlow is created lazily on first use, with its disconnect
                // handler attached.
                if (authenticatePlayerFlow == null)
                {
                    authenticatePlayerFlow = new AuthenticatePlayerFlow();
                    authenticatePlayerFlow.onDisconnectedWithDescription = OnDisconnectedUninitiatedWithDescription;
                }

				GluonClient.Instance.LogMessage("[GluonImpl] Make sure we're disconnected, then login with Facebook...", LogLevel.LOG_LEVEL_INFO);
				callersOnLoginFacebook = onFacebookLoginComplete;
				// The login starts only after the disconnect completes. LOGIN_IN_PROGRESS tells
				// the caller that onFacebookLoginComplete will report the result.
				DisconnectInternal(OnDisconnectedForLoginFacebookPlayer);

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }

        private void OnDisconnectedForLoginFacebookPlayer()
        {
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnected (for LoginFacebook) - now we can LoginFacebookPlayer", LogLevel.LOG_LEVEL_DEBUG);
            // callersOnLoginFacebook is passed straight to the flow, so this path does not go
            // through InvokeOnLoginDelegateSuccess or the red/black cycle.
            loginFacebookFlow.LoginFacebookPlayer(callersOnLoginFacebook);
			// Refreshes _deviceId each time, unlike AuthenticateDevice, which sets it only when it
			// is empty.
			_deviceId = getDeviceIdentifier();
        }
        
        
        public override LoginState RegisterFacebook(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
        {
            try
            {
                // The login id is resolved first from the current loginId, then the "GluonLoginId"
                // preference, then the device identifier. This happens before the loginType
                // checks, so even a rejected call can leave loginId set.
                if (string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    Gluon.Instance.loginId = PlayerPrefs.GetString("GluonLoginId", string.Empty);
                }
                
                if(string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    Gluon.Instance.loginId = getDeviceIdentifier();
                }
                
                // Check if the devide id has been set
                if(string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    loginError = ErrorType.SEND_ERROR;
                    loginErrorDescription = "Unable to set the device Id";
                    return LoginState.ERROR;
                }
                
                // Registration needs an existing login whose type is neither NONE, EMAIL nor
                // FACEBOOK, for example the device login made by AuthenticateDevice.
                if (loginType == LoginType.NONE)
                {
                    loginError = ErrorType.NOT_LOGGED_IN;
                    loginErrorDescription = "LogInToGluon() must be called successfully prior to RegisterFacebook";
                    return LoginState.ERROR;
                }
                if (loginType == LoginType.EMAIL || loginType == LoginType.FACEBOOK)
                {
                    loginError = ErrorType.ALREADY_LOGGED_IN;
                    loginErrorDescription = "Already Logged in with: " + loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }

                GluonClient.Instance.LogMessage("[GluonImpl] Disconnecting as prerequisite for Facebook login...", LogLevel.LOG_LEVEL_DEBUG);
                callersOnRegisterFacebook = onFacebookLoginComplete;
                DisconnectInternal(OnDisconnectedForRegisterFacebook);

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }
        
        private void OnDisconnectedForRegisterFacebook()
        {
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnected (for RegisterFacebook) - now we can RegisterFacebook", LogLevel.LOG_LEVEL_DEBUG);
            // The result goes to OnRegisterFacebook rather than straight to the caller, so a
            // failure can log the device player back in first.
            loginFacebookFlow.RegisterFacebookPlayer(OnRegisterFacebook);
			_deviceId = getDeviceIdentifier();
        }
        
        private void OnRegisterFacebook(bool success)
        {
            if (success)
            {
                callersOnRegisterFacebook(success);
            }
            else
            {
                GluonClient.Instance.LogMessage("Since Register failed we need to re-login to device", LogLevel.LOG_LEVEL_DEBUG);
                // Saves the registration error by parsing its name back into the enum, because the
                // device re-login below can overwrite loginError. The description is saved
                // alongside it.
                registerFacebookError = (ErrorType)Enum.Parse(typeof(ErrorType), loginError.ToString(), true); // capture error in case login fails
                registerFacebookErrorDescription = loginErrorDescription; // capture error in case login fails
                
                AuthenticationState authenticationState = AuthenticateDevice(OnDeviceLoginForFailedRegisterFacebook);
                // If device authentication cannot even start, the saved registration error is
                // restored, the caller is told false, and a client-initiated disconnect is
                // reported.
                if (authenticationState != AuthenticationState.PENDING)
                {
                    GluonClient.Instance.LogMessage("AuthenticateDevice returned " + authenticationState + " after RegisterFacebook failed, this was not expected.. trigger developer's RegisterFacebook callback and OnDisconnected", LogLevel.LOG_LEVEL_WARN);
                    loginError = (ErrorType)Enum.Parse(typeof(ErrorType), registerFacebookError.ToString(), true);
                    loginErrorDescription = registerFacebookErrorDescription;
                    callersOnRegisterFacebook(false);
                    OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after RegisterFacebook failed");
                }
            }
        }
        
        private void OnDeviceLoginForFailedRegisterFacebook(bool success)
        {
            if (success)
            {
                // Even when the device re-login succeeds, the registration itself failed, so the
                // caller still receives false. loginError still holds whatever the registration
                // and re-login left there.
                callersOnRegisterFacebook(false);
            }
            else
            {
                GluonClient.Instance.LogMessage("[GluonImpl] AuthenticateDevice failed after RegisterFacebook failure, loginError: " + loginError + ", loginErrorDescription: " + loginErrorDescription, LogLevel.LOG_LEVEL_WARN);
                // The registration error replaces the device login error, so the caller sees why
                // registration failed rather than why the recovery failed.
                loginError = (ErrorType)Enum.Parse(typeof(ErrorType), registerFacebookError.ToString(), true);
                loginErrorDescription = registerFacebookErrorDescription;
                callersOnRegisterFacebook(false);
                OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after RegisterFacebook failed");
            }
        }

        public override LoginState AssociateFacebookToAdditionalPlayer(LoginFacebookFlow.OnFacebookLoginCompleteDelegate onFacebookLoginComplete)
        {
            try
            {
                // Same resolution order and loginType rules as RegisterFacebook, but the work is
                // done by the flow's association call.
                if (string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    Gluon.Instance.loginId = PlayerPrefs.GetString("GluonLoginId", string.Empty);
                }

                if(string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    Gluon.Instance.loginId = getDeviceIdentifier();
                }

                // Check if the devide id has been set
                if(string.IsNullOrEmpty(Gluon.Instance.loginId))
                {
                    loginError = ErrorType.SEND_ERROR;
                    loginErrorDescription = "Unable to set the device Id";
                    return LoginState.ERROR;
                }

                if (loginType == LoginType.NONE)
                {
                    loginError = ErrorType.NOT_LOGGED_IN;
                    loginErrorDescription = "The device login method must be called successfully prior to AssociateFacebookToAdditionalPlayer";
                    return LoginState.ERROR;
                }
                if (loginType == LoginType.EMAIL || loginType == LoginType.FACEBOOK)
                {
                    loginError = ErrorType.ALREADY_LOGGED_IN;
                    loginErrorDescription = "Already Logged in with: " + loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }

                GluonClient.Instance.LogMessage("[GluonImpl] Disconnecting as prerequisite for Facebook login...", LogLevel.LOG_LEVEL_DEBUG);
                callersOnAssociateFacebook = onFacebookLoginComplete;
                DisconnectInternal(OnDisconnectedForAssociateFacebook);

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }

        private void OnDisconnectedForAssociateFacebook()
        {
			GluonClient.Instance.LogMessage("[GluonImpl] Disconnected (for AssociateFacebookToAdditionalPlayer) - now we can AssociateFacebookToAdditionalPlayer", LogLevel.LOG_LEVEL_DEBUG);
            loginFacebookFlow.AssociateFacebookToAdditionalPlayer(OnAssociateFacebook);
			_deviceId = getDeviceIdentifier();
        }

        private void OnAssociateFacebook(bool success)
        {
            if (success)
            {
                callersOnAssociateFacebook(success);
            }
            else
            {
                GluonClient.Instance.LogMessage("Since Association failed we need to re-login to device", LogLevel.LOG_LEVEL_DEBUG);
                // Saved because the device re-login below can overwrite loginError. It is restored
                // if that re-login also fails.
                associateFacebookError = (ErrorType)Enum.Parse(typeof(ErrorType), loginError.ToString(), true); // capture error in case login fails
                associateFacebookErrorDescription = loginErrorDescription; // capture error in case login fails

                AuthenticationState authenticationState = AuthenticateDevice(OnDeviceLoginForFailedAssociateFacebook);
                if (authenticationState != AuthenticationState.PENDING)
                {
                    GluonClient.Instance.LogMessage("AuthenticateDevice returned " + authenticationState + " after AssociateFacebookToAdditionalPlayer failed, this was not expected.. trigger developer's AssociateFacebookToAdditionalPlayer callback and OnDisconnected", LogLevel.LOG_LEVEL_WARN);
                    loginError = (ErrorType)Enum.Parse(typeof(ErrorType), associateFacebookError.ToString(), true);
                    loginErrorDescription = associateFacebookErrorDescription;
                    callersOnAssociateFacebook(false);
                    OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after AssociateFacebookToAdditionalPlayer failed");
                }
            }
        }

        private void OnDeviceLoginForFailedAssociateFacebook(bool success)
        {
            if (success)
            {
                // The association failed, so a successful recovery login still reports false to
                // the caller.
                callersOnAssociateFacebook(false);
            }
            else
            {
                GluonClient.Instance.LogMessage("[GluonImpl] AuthenticateDevice failed after AssociateFacebookToAdditionalPlayer failure, loginError: " + loginError + ", loginErrorDescription: " + loginErrorDescription, LogLevel.LOG_LEVEL_WARN);
                loginError = (ErrorType)Enum.Parse(typeof(ErrorType), associateFacebookError.ToString(), true);
                loginErrorDescription = associateFacebookErrorDescription;
                callersOnAssociateFacebook(false);
                OnDisconnectedByClient(DisconnectReason.ClientInitiated,"Failed to re-Login with device after AssociateFacebookToAdditionalPlayer failed");
            }
        }

        /// <summary>
        /// loginType is cleared before the Facebook logout call. The disconnect starts whatever
        /// FacebookLogout returns, and that return value is what the method reports.
        /// </summary>
        private bool LogoutFacebook(OnLogoutDelegate OnLogoutFacebook)
        {
            bool success = false;

            try
            {
                Gluon.Instance.loginType = LoginType.NONE;
                GluonClient.Instance.LogMessage("[GluonImpl] Logging out of Facebook, then disconnecting", LogLevel.LOG_LEVEL_INFO);
                success = loginFacebookFlow.FacebookLogout();

                // Stored before disconnecting because OnDisconnectedForLogoutFacebook invokes the
                // field, not a captured argument.
                onLogoutFacebookInternal = OnLogoutFacebook;
                DisconnectInternal(OnDisconnectedForLogoutFacebook);

                return success;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                return success;
            }
        }

        private void OnDisconnectedForLogoutFacebook()
        {
            GluonClient.Instance.LogMessage("[GluonImpl] OnDisconnectedForLogoutFacebook hit, trigger OnLogoutFacebook callback", LogLevel.LOG_LEVEL_DEBUG);
            onLogoutFacebookInternal();
        }

        // ------------------------------------------------------------------------------------ //

        // Email

        // Server calls

        public override LoginState LoginEmailPlayer(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete)
        {
            // Unlike the Facebook login, which disconnects first, this connects directly.
            // OnConnectForLoginEmailPlayer continues the flow using the fields stored below.
            try
            {
               
                // An email login is allowed only from LoginType.NONE, mirroring
                // LoginFacebookPlayer.
                if (loginType != LoginType.NONE)
                {
                    loginError = ErrorType.ALREADY_LOGGED_IN;
                    loginErrorDescription = "Already Logged in with: " + loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }
                
                Gluon.Instance.loginError = ErrorType.NO_ERROR;
                Gluon.Instance.loginErrorDescription = string.Empty;

                if (authenticatePlayerFlow == null)
                {
                    authenticatePlayerFlow = new AuthenticatePlayerFlow();
                    authenticatePlayerFlow.onDisconnectedWithDescription = OnDisconnectedUninitiatedWithDescription;
                }
                
				GluonClient.Instance.LogMessage("[GluonImpl] Logging in with Email...", LogLevel.LOG_LEVEL_INFO);
				// The address and password are kept in fields so the connect callback can use
				// them. loginEmailPassword and rawPassword both receive the same value here.
				loginEmailEmailAddress = email;
				loginEmailPassword = password;
				rawPassword = password;

                // The caller's delegate is stored before Connect so the completion path can find
                // it when the connection result arrives.
                callersOnLoginEmail = onEmailLoginComplete;
                Connect(OnConnectForLoginEmailPlayer);

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception ex)
            {
                GluonClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
                loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }
        
        // ------------------------------------------------------------------------------------ //
	}
}
