/*
 * Sends game analytics events and purchases to the analytics client. LoadFromConfigs overrides the
 * built-in connection settings with any non-empty environment values and decides whether sending
 * is enabled; if it is, it calls Init. Init creates the client asynchronously, and
 * OnAnalyticsInitialized stores the client and marks initialization finished. Until that callback
 * runs, event and revenue calls return without sending. Every event payload passes through
 * ConvertData, which adds the A/B group.
 */
using UnityEngine;
using System;
using System.Linq;
using Zenmetor.Localization;
using Services;
using zenmetor.Gluon;
using Zenmetor;
using Zenmetor.Crittercism;
using System.Collections.Generic;
using Zenmetor.ZenmetorAnalytic;

namespace Analytics
{
    public class ZenmetorAnalyticSender : IAnalyticSender
    {
		/// <summary>
		/// Set only by OnAnalyticsInitialized, unlike _initialized, which turns true as soon as
		/// client creation is requested.
		/// </summary>
		private bool _initializationWasFinished = false;

		private IZenmetorAnalytic _analytic;

		private bool _initialized;

		/// <summary>
		/// Defaults for the connection settings; LoadFromConfigs replaces each one only when the
		/// matching environment value is non-empty.
		/// </summary>
		private AWSRegion _region = AWSRegion.USEast1;
		private string _accountId = "YOUR_AWS_ACCOUNT_ID";
		private string _identityPoolId = "YOUR_IDENTITY_POOL_ID";
		private string _unauthRoleArn = "YOUR_UNAUTH_ROLE_ARN";
		private string _authRoleArn = "YOUR_AUTH_ROLE_ARN";
		private string _appNamePROD = "ContractKiller3_IOS_PROD";
		private string _streamNamePROD = "zenmetor_mobile_kinesis_prod";
		private string _envPROD = "PROD";
		private string _geolocationURL = "http://geoservice.example:8025/geoservice/v1/getlocation";
		
		private bool _enabled = true;

		public string appName
		{
			get {return _appNamePROD; }
		}

		public string streamName 
		{
			get {return _streamNamePROD; }
		}

		public string env
		{
			get {return _envPROD; }
		}

		public bool enabled
		{
			get { return _enabled; }
		}

		public bool inited
		{
			get { return _initializationWasFinished; }
		}

		/// <summary>
		/// A null or empty config value keeps the current field, so a partial config changes only
		/// what it names. The region text must match an AWSRegion member name, otherwise Enum.Parse
		/// throws.
		/// </summary>
		public void LoadFromConfigs(DCPGetEnvironment.Result result)
		{
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticRegion))
			{
				_region = (AWSRegion) Enum.Parse(typeof(AWSRegion), result.environmentState.zenmetorAnalyticRegion);
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAccountId))
			{
				_accountId = result.environmentState.zenmetorAnalyticAccountId;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticIdentityPoolId))
			{
				_identityPoolId = result.environmentState.zenmetorAnalyticIdentityPoolId;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticUnauthRoleArn))
			{
				_unauthRoleArn = result.environmentState.zenmetorAnalyticUnauthRoleArn;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAuthRoleArn))
			{
				_authRoleArn = result.environmentState.zenmetorAnalyticAuthRoleArn;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticStreamNamePROD))
			{
				_streamNamePROD = result.environmentState.zenmetorAnalyticStreamNamePROD;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAppNamePROD))
			{
				_appNamePROD = result.environmentState.zenmetorAnalyticAppNamePROD;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnvPROD))
			{
				_envPROD = result.environmentState.zenmetorAnalyticEnvPROD;
			}
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorGeolocationURL))
			{
				_geolocationURL = result.environmentState.zenmetorGeolocationURL;
			}

			// Sending defaults to off and is enabled only when the config text parses as true. Any
			// text other than true or false (in any case) makes bool.Parse throw.
			_enabled = false;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnabled))
			{
				_enabled = bool.Parse(result.environmentState.zenmetorAnalyticEnabled);
			}
			
			// Init guards against repeat calls, so loading configs again never creates a second
			// client.
			if (_enabled)
			{
				Init();
			}
		}

		public string GetDeviceId()
		{
			if (_analytic == null || !enabled) return string.Empty;
			return _analytic.deviceID;
		}

		public string GetIds()
		{
			string result = string.Empty;
			if (_enabled)
			{
				result += "\nZENMETOR ANALYTIC REGION: " + _region + "\n";
				result += "ZENMETOR ANALYTIC ACCOUNT ID: " + _accountId + "\n";
				result += "ZENMETOR ANALYTIC IDENTITY POOL ID: " + _identityPoolId + "\n";
				result += "ZENMETOR ANALYTIC UNAUTH ROLE ARN: " + _unauthRoleArn + "\n";
				result += "ZENMETOR ANALYTIC AUTH ROLE ARN: " + _authRoleArn + "\n";
				result += "ZENMETOR ANALYTIC STREAM NAME: " + streamName + "\n";
				result += "ZENMETOR ANALYTIC APP NAME: " + appName + "\n";
				result += "ZENMETOR ANALYTIC ENV: " + env + "\n";
				result += "ZENMETOR ANALYTIC GEOLOCATION URL: " + _geolocationURL + "\n";
				// An empty sender id here means client creation has not completed yet.
				result += "ZENMETOR ANALYTIC SENDER: " + (_analytic != null ? _analytic.deviceID : string.Empty) + "\n";
			}
			return result;
		}

		public void Init()
		{
			// The flag is set before the asynchronous Create call, so a second Init during
			// creation does not start another one.
			if (!_initialized)
			{
				_initialized = true;
				string playerId = Gluon.Instance.playerInfo.playerId;

				// Falls back to the id saved in PlayerPrefs under "PlayerId". If neither source
				// has an id, an empty one is passed on.
				if (string.IsNullOrEmpty(playerId))
				{
					playerId = PlayerPrefs.GetString("PlayerId", string.Empty);
				}
				ZenmetorAnalyticClient.Create(appName, streamName, env, playerId, OnAnalyticsInitialized);
			}
		}
		
		/// <summary>
		/// Runs when client creation completes. It stores the client and starts a geolocation
		/// lookup against the configured URL; only after this are SetZenmetorOnUserId calls
		/// applied.
		/// </summary>
		void OnAnalyticsInitialized( IZenmetorAnalytic analytics, System.Exception exception )
		{
			_analytic = analytics;

			Zenmetor.Geolocation.Locator locator = new Zenmetor.Geolocation.Locator(_geolocationURL);
			locator.Start();

			_initializationWasFinished = true;
		}

		public void SetZenmetorOnUserId(string userId)
		{
			// Calls made before the creation callback are dropped, not queued.
			if (!_initializationWasFinished)
			{
				return;
			}
			
			_analytic.gameProvidedUserID = userId;
		}

		public void TrackRevenue(int level, int priceInUSCents, string productId, string missionId, string missionType, 
		                         string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string,string> userData)
		{
			if (!_enabled || _analytic == null)
			{
				return;
			}

			// Converts the price from cents to dollars as a decimal; for example, 499 cents gives
			// exactly 4.99.
			ZenmetorAnalyticHelpers.LogIAP(_analytic, priceInUSCents / new decimal(100), productId, missionId, missionType, tier, HCBalance, SCBalance, secondsInGame, ConvertData(userData) );
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level)
		{
			LogEvent(st1, st2, st3, name, value, level, null);
		}

		public void LogEvent(string st1, string st2, string st3,
                             string name, int? value, int? level, Dictionary<string,string> data)
		{
			if (!_enabled || _analytic == null)
			{
				return;
			}

			// The client takes the name first and the level before the value. A missing level or
			// value is sent as 0.
			_analytic.LogEvent(name, st1, st2, st3, level ??  0, value ??  0, ConvertData(data));
		}

		/// <summary>
		/// Adds the current Env.ab_group under "ab_group" unless the caller already set one; when a
		/// dictionary is passed in, the key is written into the caller's own dictionary. The pairs
		/// are then copied into an object-valued dictionary in which null values become the text
		/// "null".
		/// </summary>
		Dictionary<String, object> ConvertData(Dictionary<string,string> data)
		{
			if (data == null)
			{
				data = new Dictionary<string, string>();
			}
			if (!data.ContainsKey("ab_group"))
			{
				data.Add("ab_group", Env.ab_group);
			}
            return data.ToDictionary(k => k.Key, 
                                     v => v.Value == null ? "null" : (object) v.Value);
		}
    }
}
