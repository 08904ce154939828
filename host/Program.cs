// The host example: it plays the engine's part and no more. It puts the game's start object, EnvComponent, on a new
// GameObject and runs frames: as many as the first argument says, or until the game asks to quit. The game's log
// goes to the console through the engine stand-in's Debug. It exits with 1 when a script threw.
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

static class Program
{
	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		// Each run keeps its saved data in a folder of its own, unless GAME_DATA_PATH names one.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
		{
			EngineHost.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
		}

		new GameObject("Env").AddComponent<EnvComponent>();
		for (int frame = 0; frame < frames && !EngineHost.QuitRequested; frame++)
		{
			EngineHost.RunFrame();
		}
		EngineHost.Quit();

		Console.WriteLine("host: " + Time.frameCount + " frames run, " + EngineHost.ExceptionCount + " exceptions");
		return EngineHost.ExceptionCount == 0 ? 0 : 1;
	}
}
