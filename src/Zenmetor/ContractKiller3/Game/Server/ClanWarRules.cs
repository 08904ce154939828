using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Clan war rules for the local player's clan: whether the war is over, the enemy field and
    /// its bridges, the end of a war duel, and the defender rules of the clan's own base.
    /// </summary>
    public class ClanWarRules
    {
        /// <summary>
        /// Answers of the server to clan base changes such as equipping a base map.
        /// </summary>
        public enum ErrorCode
        {
            NO_ERROR,
            NOT_IN_CLAN,
            INVALID_ACCESS_LEVEL,
            ALREADY_EQUIPPED,
            BASE_LOCKED
        }

        protected readonly PlayRules _playRules;
        protected readonly ClanRules _clanRules;

        private readonly ClanWarsDefenderRules _defenderRules;
        private readonly ClanWarsFieldRules _fieldRules;

        public ClanWarRules(PlayRules playRules, ClanRules clanRules)
        {
            _playRules = playRules;
            _clanRules = clanRules;
            _defenderRules = new ClanWarsDefenderRules(playRules, clanRules);
            _fieldRules = new ClanWarsFieldRules(playRules, clanRules);
        }

        public ClanWarsDefenderRules GetDefenderRules()
        {
            return _defenderRules;
        }

        public ClanWarsFieldRules GetFieldRules()
        {
            return _fieldRules;
        }

        /// <summary>
        /// True outside a clan, without war data, and once the war has ended or its end time has
        /// come; members can't be kicked or accepted until then.
        /// </summary>
        public bool IsWarFinished(DateTime now)
        {
            if (!_clanRules.IsInClan())
            {
                return true;
            }
            ClanWarState war = _clanRules.state.war;
            return war == null || war.status == ClanWarStatus.Ended || war.endTime <= now;
        }

        /// <summary>
        /// Bridges on the enemy field: for each defender, the bridges that link the cells the
        /// defender holds. 0 without a war field.
        /// </summary>
        public int GetOpponentUsedBridgesCount()
        {
            HexagonalFieldWalker<ClanWarsCellData> walker = _fieldRules.cellDataWalker;
            if (walker == null)
            {
                return 0;
            }

            // The cells are read by coord, so the walker's current cell (the attacked one) stays.
            var coordsByDefender = new Dictionary<string, List<Coord>>();
            for (int row = 0; row < walker.height; row++)
            {
                for (int col = 0; col < walker.width; col++)
                {
                    ClanWarsCellData cell = walker.GetCell(new Coord(row, col));
                    if (cell == null || !cell.hasDefender)
                    {
                        continue;
                    }
                    List<Coord> coords;
                    if (!coordsByDefender.TryGetValue(cell.defender.playerId, out coords))
                    {
                        coords = new List<Coord>();
                        coordsByDefender[cell.defender.playerId] = coords;
                    }
                    coords.Add(new Coord(row, col));
                }
            }

            int count = 0;
            foreach (List<Coord> coords in coordsByDefender.Values)
            {
                count += ClanMapUtils.CalculateBridges(coords, walker).Count;
            }
            return count;
        }

        /// <summary>
        /// Ends a clan war duel: the attacked cell (the field walker's current cell) is Win or Lose
        /// by the result, the turn is counted, and the game leaves the mission for the menu as
        /// after the other duels.
        /// </summary>
        public void FinishFight(MissionResult missionResult)
        {
            HexagonalFieldWalker<ClanWarsCellData> walker = _fieldRules.cellDataWalker;
            ClanWarsCellData cell = walker != null ? walker.GetCell(walker.currentCoord) : null;
            if (cell != null)
            {
                cell.status = missionResult.win ? CellStatus.Win : CellStatus.Lose;
            }

            global::Analytics.Calculator.MakeTurnOnClanWar();
            Env.flags.Reset(EnvFlags.GameplayRunning);
            PrototypeGame.Mission = null;

            // As Play.FinalizeMission: the loading screen gets a frame before the level goes.
            LoadingScreen.ShowDefaultLoading();
            new ActionSequence(new ActionWait1Frame(), new ActionCall(() =>
            {
                GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
            })).Start();
        }
    }
}
