using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void EnvComponentBootsFromTheShippedSettingsAndUpdatesServicesEveryFrame()
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
			Env.flags = new FlagsWrapper<EnvFlags>();
			try
			{
				new GameObject("Env").AddComponent<EnvComponent>();
				Assert.False(Env.flags.Has(EnvFlags.EnvRunning));

				EngineHost.RunFrame();

				Assert.True(Env.flags.Has(EnvFlags.EnvRunning));
				// The shipped settings are those of an offline build.
				Assert.False(Env.Online);
				Assert.True(Env.flags.Has(EnvFlags.UsesOfflineProxy));
				Assert.Equal("Config/reference", Env.props.DefaultOfflineConfigPath);
				Assert.NotNull(Env.props.DefaultOfflineConfig);

				float before = Env.realTime.SinceStartup;
				EngineHost.RunFrame();
				EngineHost.RunFrame();
				Assert.Equal(before + 2 * Time.unscaledDeltaTime, Env.realTime.SinceStartup, 4);

				EngineHost.Quit();
				Assert.False(Env.flags.Has(EnvFlags.EnvRunning));
			}
			finally
			{
				EngineHost.Reset();
			}
		}
	}
}
