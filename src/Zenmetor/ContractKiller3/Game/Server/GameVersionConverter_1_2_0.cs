/*
 * Version converter that returns the game state unchanged and makes no changes at this step.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_1_2_0 : IGameVersionConverter
	{
		public GameState Convert (GameState gameState, IReference reference)
		{
			return gameState;
		}

    }
}
