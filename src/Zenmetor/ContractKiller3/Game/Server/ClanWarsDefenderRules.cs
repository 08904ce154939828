using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Races;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Rules of the clan's own war base: who holds the lock on editing it, and the cells of the
    /// equipped base map that the members defend. The defenders setup lives in the clan inventory
    /// and maps a cell's coord text ("row_col") to the id of the player defending it.
    /// </summary>
    public class ClanWarsDefenderRules
    {
        private readonly PlayRules _playRules;
        private readonly ClanRules _clanRules;

        public ClanWarsDefenderRules(PlayRules playRules, ClanRules clanRules)
        {
            _playRules = playRules;
            _clanRules = clanRules;
        }

        /// <summary>
        /// False outside a clan and while nobody holds the lock.
        /// </summary>
        public bool IsManagementLockedBy(string playerId)
        {
            ClanBaseState clanBase = GetClanBase();
            return clanBase != null && !string.IsNullOrEmpty(clanBase.lockerPlayerId) && clanBase.lockerPlayerId == playerId;
        }

        public void UnlockBaseManagement()
        {
            ClanBaseState clanBase = GetClanBase();
            if (clanBase != null)
            {
                clanBase.lockerPlayerId = string.Empty;
            }
        }

        /// <summary>
        /// Gives the member a free defender cell of the equipped map, the one DefaultFillAlgorithm
        /// picks, and returns its coord. A member who already defends a cell keeps it. Null when the
        /// clan has no equipped map or no cell is free.
        /// </summary>
        public Coord AssignToFreeCell(ClanMemberState member)
        {
            ClanState state = _clanRules.state;
            if (state == null || state.clanInventory == null)
            {
                return null;
            }
            ClanInventoryData inventory = state.clanInventory;
            ClanWarFieldRef fieldRef = _playRules.reference.Find<ClanWarFieldRef>(inventory.GetEquippedBaseMap());
            if (fieldRef == null)
            {
                return null;
            }

            Dictionary<string, string> setup = inventory.GetMapDefendersSetup();
            if (setup == null)
            {
                setup = new Dictionary<string, string>();
                inventory.SetMapDefendersSetup(setup);
            }

            string playerId = member.player_info.playerId;
            foreach (KeyValuePair<string, string> kv in setup)
            {
                if (kv.Value == playerId)
                {
                    return new Coord(kv.Key);
                }
            }

            HexagonalFieldWalker<ClanWarFieldCellRef> walker = fieldRef.GetWalker();
            List<Coord> freeCoords = ClanMapUtils.GetDefenderCoords(walker).FindAll(c => !setup.ContainsKey(c.ToString()));
            Dictionary<Coord, ClanMemberState> placed = new DefaultFillAlgorithm().GetDefendersSetup(walker, inventory, new HashSet<ClanMemberState> { member }, freeCoords);
            if (placed.Count == 0)
            {
                return null;
            }

            Coord coord = placed.Keys.First();
            setup[coord.ToString()] = playerId;
            return coord;
        }

        private ClanBaseState GetClanBase()
        {
            return _clanRules.state != null ? _clanRules.state.clanBase : null;
        }
    }
}
