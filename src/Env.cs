using System;
using System.Collections.Generic;
using Services;
using UnityEngine;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3;

/// <summary>
/// The service locator: the settings, the state flags and the services of the game. EnvComponent starts it,
/// drives it every frame and shuts it down. The services are declared by area in part files (Env.*.cs), and the
/// game's own boot (Env.Game.cs) joins here through the partial methods below.
/// </summary>
public static partial class Env
{
	public static FlagsWrapper<EnvFlags> flags = new FlagsWrapper<EnvFlags>();
	public static GameProperties props;
	public static IDs ids;
	public static CoroutineStarter coroutineStarter;
	public static CoroutineCallbackPump callbackPump;

	public static Services.RealTime realTime;

	#region State flags

	public static bool Online;
	public static bool isPause;
	public static bool pauseAction;
	public static bool pauseMenuShowing;
	public static bool isCVA;
	public static bool isContinue;
	public static bool isVIPText;
	public static bool isBankOpen;
	public static bool refreshBank;
	public static bool isSidePanel;
	public static bool isDD;
	public static bool isBattleLog;
	public static bool isOfferWallClosed;
	public static bool isTongue;
	public static bool isTutorialText;
	public static bool isWhatsNew;
	public static bool facebookInit;
	public static bool nativeViewSemaphoreLocked;
	public static bool pvpLockedByThrottle;
	public static string ab_group;
	public static string configTag = string.Empty;
	public static string bundleTag = string.Empty;

	#endregion

	public static Action<bool> applicationPause;
	public static Action referenceAssigned;

	static readonly List<Service> _services = new List<Service>();

	/// <summary>
	/// Boots the game: the settings, then the services in the order their StartUps need, then the game itself.
	/// </summary>
	public static void StartUp()
	{
		props = GameProperties.Load();
		Online = props.Online;
		// An offline build plays against the game's own offline proxy instead of the server.
		flags.Set(EnvFlags.UsesOfflineProxy, !Online);
		flags.Set(EnvFlags.SaveProgressionInOfflineBuild, props.SaveProgressionInOfflineBuild);
		ids = new IDs();
		// With no server there is no A/B-tested reference: the one in use is the offline config.
		ids.abTestingReferenceURL = props.DefaultOfflineConfigPath;

		coroutineStarter = new CoroutineStarter();
		callbackPump = new CoroutineCallbackPump(coroutineStarter);

		realTime = Add(new Services.RealTime());
		CreateGameServices();

		for (int i = 0; i < _services.Count; i++)
		{
			_services[i].StartUp();
		}
		flags.Set(EnvFlags.EnvRunning);
		Debug.Log("Env: " + _services.Count + " services started, " + (Online ? "online" : "offline"));

		StartGame();
	}

	public static void Update()
	{
		// A service may add or remove services while it updates.
		foreach (Service service in _services.ToArray())
		{
			service.Update();
		}
	}

	public static void OnApplicationPause(bool pause)
	{
		for (int i = 0; i < _services.Count; i++)
		{
			_services[i].OnApplicationPause(pause);
		}
		applicationPause.InvokeEvent(pause);
	}

	/// <summary>
	/// Shuts the services down in the reverse order of their creation.
	/// </summary>
	public static void ShutDown()
	{
		for (int i = _services.Count - 1; i >= 0; i--)
		{
			_services[i].ShutDown();
		}
		_services.Clear();
		flags.Reset(EnvFlags.EnvRunning);
	}

	/// <summary>Play calls this when a reference has been assigned.</summary>
	public static void OnReferenceAssigned()
	{
		referenceAssigned.InvokeEvent();
	}

	static T Add<T>(T service) where T : Service
	{
		_services.Add(service);
		return service;
	}

	/// <summary>Creates the services of the big reference cycle (Env.*.cs), each after those it reads.</summary>
	static partial void CreateGameServices();

	/// <summary>Loads the reference and the game state and opens the first screen (Env.*.cs).</summary>
	static partial void StartGame();
}
