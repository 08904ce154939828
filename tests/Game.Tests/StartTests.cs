using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void EnvComponentBootsTheOfflineGameStageByStageAndUpdatesServicesEveryFrame()
		{
			TestGame.Reset();
			try
			{
				new GameObject("Env").AddComponent<EnvComponent>();
				Assert.False(Env.flags.Has(EnvFlags.EnvRunning));

				EngineHost.RunFrame();

				// The shipped settings are those of an offline build.
				Assert.True(Env.flags.Has(EnvFlags.EnvRunning));
				Assert.False(Env.Online);
				Assert.True(Env.flags.Has(EnvFlags.UsesOfflineProxy));

				float before = Env.realTime.SinceStartup;
				EngineHost.RunFrame();
				EngineHost.RunFrame();
				Assert.Equal(before + 2 * Time.unscaledDeltaTime, Env.realTime.SinceStartup, 4);

				// The reference and a new game state load, then the game services start, then the packs.
				TestGame.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 600);
				Assert.True(Env.flags.Has(EnvFlags.PlayStateLoaded));
				Assert.True(Env.flags.Has(EnvFlags.GameServicesStarted));
				Assert.NotNull(Env.play.reference);
				Assert.NotNull(Env.play.rules.gameState);
				Assert.Equal(0, EngineHost.ExceptionCount);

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
