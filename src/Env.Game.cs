using System;
using Services;
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

/// <summary>
/// The boot of the game itself: the services in the order their StartUps need, then the reference and the game
/// state, the services that read them, the packs, and the first screen.
/// </summary>
public static partial class Env
{
	static partial void CreateGameServices()
	{
		CustomAndroidUtils.Init();
		// The services that come and go with the game state start anew with each boot.
		supportDroneTutorial = null;
		// The game's global host lives from the start; its Awake starts the sound manager.
		Singleton host = Singleton.Instance;

		crittercism = Add(new Services.Crittercism());
		serverTime = Add(new ServerTime());
		playTime = Add(new PlayTime());
		overrides = Add(new Overrides());
		qualitySettings = Add(new QualitySettingsService());
		resourcesManager = Add(new ResourcesManager());
		gameAnalytics = Add(new GameAnalytics());
		achievements = Add(new Achievements());

		networkWatchdog = Add(new NetworkWatchdog());
		netflow = Add(new Netflow());
		cgs = Add(new CGS());
		serverPushes = Add(new ServerPushes());
		watchdog = Add(new Watchdog());
		localWatchdog = Add(new LocalWatchdog());

		play = Add(new Play());
		player = Add(new Services.Player());
		offers = Add(new Offers());
		events = Add(new Events());
		rateMe = Add(new RateMe());

		fb = Add(new FacebookService());
		fbWrapper = fb;
		gluon = Add(flags.Has(EnvFlags.UsesOfflineProxy) ? new ZenmetorOnOffline() : new ZenmetorOn());
		leaderboards = Add(new Leaderboards());
		mail = Add(flags.Has(EnvFlags.UsesOfflineProxy) ? new MailOffline() : new Mail());
		localMail = Add(new LocalMail());
		notifications = Add(new Notifications());
		deepLinking = Add(new DeepLinking());

		clan = Add(new ClanService());
		chat = Add(new ChatService());
		rewardEvents = Add(new RewardEvents());

		dlc = Add(new DLCFlow());
		playhaven = Add(new Playhaven());
		videoAds = Add(new VideoAds());
		Add(new MoPubClient());
		adjust = Add(new Services.Adjust());
		contextualTutorial = Add(new ContextualTutorial());
	}

	/// <summary>
	/// Loads the offline reference, then the game state, then starts the services that read them.
	/// </summary>
	static partial void StartGame()
	{
		GetEnvironment();
		gluon.Initialize(ids.cgsCode, ids.gameCode, null);
		gluon.Connect();

		play.AssignReference(ReferenceReader.ReadDefaultOffline())
			.Chain(_ => play.CacheAllReferences())
			.Chain(_ => play.RefreshAllReferences())
			.Finally(op =>
			{
				if (op.exception != null)
				{
					Debug.LogException(op.exception);
					return;
				}
				OnReferenceLoaded();
			});
	}

	static void OnReferenceLoaded()
	{
		play.reference.ParsePatchingSchedule(ReferenceReader.ReadDefaultOfflineOverride());

		store = new StoreRules();
		GameStateFactory.GameStateVersion = GameStateVersioning.VERSION_5_0_2;
		StartSession();
	}

	/// <summary>
	/// The server (the offline proxy in the offline build) sends the player's state; its reply replaces the game
	/// state, converted to the newest version.
	/// </summary>
	static void StartSession()
	{
		Cmd_startSession session = new Cmd_startSession(new Cmd_startSession.Request.Parameters { locale = Strings.Locale });
		session.OnResponse = response =>
		{
			play.AssignGameState(response.data);
			OnGameStateLoaded();
		};
		cgs.Send(session);
	}

	/// <summary>
	/// The game state is there: the services that read it start, then the packs.
	/// </summary>
	static void OnGameStateLoaded()
	{
		player.Init(play.reference, play.rules.gameState);
		flags.Set(EnvFlags.PlayStateLoaded);
		gameAnalytics.AssignPlaystate(play.rules.gameState);

		Start(staticData = new StaticData());
		Start(supplyCollector = new SupplyCollector());
		Start(iaps = new IAPs());
		Start(freeItems = new FreeItems());
		Start(fyber = new Services.Fyber());
		Start(doMobVideo = new Services.DoMobVideo());
		Start(new Services.DoMobAds());
		Start(helpShift = new Services.HelpShift());
		if (play.rules.gameState.TutorialData.InProgress() && !flags.Has(EnvFlags.SkipTutorial))
		{
			Start(tutorial = new Services.Tutorial());
		}
		UpdateSupportDroneTutorialService();
		flags.Set(EnvFlags.GameServicesStarted);

		if (flags.Has(EnvFlags.GameAfterSoftRestart))
		{
			dlc.StartGameAfterSoftRestart(OnGameStateSequenceCompleted);
		}
		else
		{
			dlc.StartGame(false, OnGameStateSequenceCompleted);
		}
	}

	/// <summary>
	/// The packs are ready: the game starts on the menu scene, whose ScreensManager opens the first screen.
	/// </summary>
	static void OnGameStateSequenceCompleted()
	{
		flags.Set(EnvFlags.GameStarted);
		Debug.Log("Env: game started");
		LevelLoader.LoadMenu();
	}

	static void Start(Service service)
	{
		Add(service).StartUp();
	}

	/// <summary>
	/// Restarts the game softly: the services are shut down and made anew, and the game state is loaded again.
	/// </summary>
	public static void Restart()
	{
		ShutDown();
		flags = new FlagsWrapper<EnvFlags>(EnvFlags.GameAfterSoftRestart);
		StartUp();
	}

	/// <summary>The video ad networks may have paid currency since the last check.</summary>
	public static void CheckCurrency()
	{
		videoAds.CheckCurrency();
	}

	/// <summary>
	/// The support drone tutorial runs as a service of its own until the game state says it is completed.
	/// </summary>
	public static void UpdateSupportDroneTutorialService()
	{
		bool completed = play.rules.gameState.SupportDroneTutorialCompleted;
		if (supportDroneTutorial == null && !completed)
		{
			Start(supportDroneTutorial = new Services.SupportDroneTutorial());
		}
		else if (supportDroneTutorial != null && completed)
		{
			supportDroneTutorial.ShutDown();
			_services.Remove(supportDroneTutorial);
			supportDroneTutorial = null;
		}
	}

	/// <summary>
	/// The environment step: the content pipeline's server says which outside services are on in this environment
	/// (skipped with SkipDCP); analytics with its throttling by the user's A/B testing parameters, crash reporting and
	/// attribution start from its answer.
	/// </summary>
	static void GetEnvironment()
	{
		if (flags.Has(EnvFlags.SkipDCP))
		{
			return;
		}
		DCPGetEnvironment.Result result = LitJson.JsonMapper.ToObject<DCPGetEnvironment.Result>(
			Zenmetor.DynamicContentPipeline.DCPServer.GetEnvironment());
		Debug.Log("Env: environment " + result.environmentState.envId + ", analytics " + result.environmentState.zenmetorAnalyticEnabled
			+ ", crash reporting " + result.environmentState.crittercismEnabled);
		gameAnalytics.throttling.Init(System.Linq.Enumerable.ToDictionary(Zenmetor.ABTesting.ABTesting.parameters,
			p => p.Key, p => p.Value.ToString()));
		gameAnalytics.UpdateAnalyticState(result);
		crittercism.UpdateState(result);
		adjust.Init(result);
	}
}
