/*
 * Upgrades a save to 0.4.0: a save mid-tutorial is replaced by a fresh initial state. Any other
 * save has its completed missions rebuilt from the tutorial missions entry and its active and last
 * played missions dropped.
 */
using System.Linq;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_4_0 : IGameVersionConverter
    {
        private const string TUTORIAL_MISSIONS_REF = "tutorial_missions";

        public GameState Convert(GameState gameState, IReference reference)
        {
            if (gameState.ActiveDuelData != null)
            {
                // Runs before the tutorial check, so it changes the old state even when that state
                // is then replaced. It needs at least one BaseRoomSetRef, as Enumerable.First
                // throws on an empty sequence.
                gameState.ActiveDuelData.opponentRoomSetId = reference.GetAll<BaseRoomSetRef>().First().id;
            }

            if (GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }
            GameVersionUtils.ClearCompletedMissions(gameState);
            CompleteTutorialMissions(gameState, reference);
            ClearActiveAndLastPlayedMissions(gameState);
            return gameState;
        }

        private void CompleteTutorialMissions(GameState gameState, IReference reference)
        {
            GameStateRef tutorialMissions = reference.Get<GameStateRef>(TUTORIAL_MISSIONS_REF);
            foreach (string missionId in tutorialMissions.GetCompletedMissions())
            {
                gameState.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(missionId));
            }
        }
        
        private void ClearActiveAndLastPlayedMissions(GameState gameState)
        {
            gameState.LastPlayedMissionID = null;
            gameState.ActiveMissionID = null;
        }
    }
}
