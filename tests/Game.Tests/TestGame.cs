using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using JSONCodec = Zenmetor.JSON.JSONCodec;

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the host does, on a fresh engine scene and a data folder of the test's own.
	/// </summary>
	static class TestGame
	{
		/// <summary>
		/// A fresh scene and time, a new saved-data folder unless one is given; Env's flags cleared; the game's global
		/// host (Singleton), which refuses to come back once destroyed (as at the application's quit), may be made
		/// anew, as in a new process.
		/// </summary>
		public static void Reset(string dataFolder = null)
		{
			EngineHost.Reset();
			typeof(Singleton).GetField("_destroyed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			EngineHost.PersistentDataPath = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Env.flags = new FlagsWrapper<EnvFlags>();
		}

		/// <summary>Boots the game and runs frames until it has started (the reference, the game state and the packs loaded).</summary>
		public static void Boot(string dataFolder = null)
		{
			Reset(dataFolder);
			new GameObject("Env").AddComponent<EnvComponent>();
			RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 600);
		}

		/// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
		public static void RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int frame = 0; !condition(); frame++)
			{
				if (frame == maxFrames)
				{
					throw new TimeoutException("not reached in " + maxFrames + " frames");
				}
				EngineHost.RunFrame();
			}
		}

		/// <summary>Puts the server's mail, its body encoded as the server sends it, in the device's mailbox (MailOffline).</summary>
		public static void SendMail(string id, string subject, object body)
		{
			PlayerPrefs.SetString("MailOffline.Mailbox", JSONCodec.Encode(new List<MailMessage>
				{ new MailMessage { id = id, subject = subject, body = JSONCodec.Encode(body, false) } }, false));
		}

		/// <summary>Polls the mailbox, then runs a frame for the answers to what the poll handed on.</summary>
		public static void PollMail()
		{
			bool polled = false;
			Env.mail.Poll(() => polled = true);
			RunUntil(() => polled, 5);
			EngineHost.RunFrame();
		}

		/// <summary>Quits the game and clears the scene.</summary>
		public static void Quit()
		{
			EngineHost.Quit();
			EngineHost.Reset();
		}
	}
}
