using System;

namespace Zenmetor.ContractKiller3.Gameplay
{
	/// <summary>
	/// How a mission is loaded: the game's loading screen is put up first, and the level is loaded
	/// from the next frame on, once the cover is drawn.
	/// </summary>
	public class LoadingScreenStrategyGame
	{
		public void Show(Action onShown)
		{
			LoadingScreen.Show(LoadingScreen.Kind.Game);
			DelayedCall.ExecuteOnNextFrame(onShown);
		}
	}
}
