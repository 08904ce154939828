/*
 * Brings a clan state up to 4.0.0 by filling the clan inventory field and refreshing the local
 * player's member entry from their own game state. Convert first sets the default field and
 * pre-fills it for all members with DefaultFillAlgorithm. It then finds the member whose playerId
 * matches the one from the Gluon instance.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Races;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    // This class converts the clan states.
    public class ClanStateVersionConverter_4_0_0 : IClanStateVersionConverter
    {

        public ClanState Convert(ClanState clanState, GameState gameState, IReference reference)
        {
            var membersHashSet = new HashSet<ClanMemberState>(clanState.members);
            ClanMapUtils.SetDefaultField(clanState.clanInventory, reference);
            ClanMapUtils.PreFillField(reference, clanState.clanInventory, membersHashSet, new DefaultFillAlgorithm());
            string myPlayerId = zenmetor.Gluon.Gluon.Instance.playerInfo.playerId;
            int myIndex = clanState.members.FindIndex(cms => cms.player_info.playerId == myPlayerId);
            // FindIndex gives -1 when the local player is not a member; the field changes made
            // above still stay in the returned state.
            if (myIndex == -1)
            {
                return clanState;
            }
            clanState.members[myIndex] = ConvertMemberState(clanState.members[myIndex], clanState, gameState, reference);
            return clanState;
        }
        

        private ClanMemberState ConvertMemberState(ClanMemberState memberState, ClanState clanState, GameState gameState, IReference reference)
        {
            // The three power values are read from the local inventory in gameState, not from the
            // member entry, so they overwrite whatever the clan state held.
            memberState.attackPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
            memberState.basePower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
            memberState.supportDronePower = InventoryUtils.GetCurrentSupportDronePower(reference, gameState.Inventory);
            return memberState;
        }
    }
}
