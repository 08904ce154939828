using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

/// <summary>
/// The state of a clan as the clan server keeps it: its attributes, members, experience, war
/// data, trap setup and inventory. ClanRules holds the state of the local player's clan.
/// </summary>
[Serializable]
public class ClanState
{
    /// <summary>
    /// Who may join: anyone at once, anyone after the leader accepts the application, or only
    /// invited players.
    /// </summary>
    public enum JoinType
    {
        AnyoneCanJoin,
        ApplicationOnly,
        InviteOnly
    }

    /// <summary>
    /// The shape of the clan attributes text that FillAttributesFromJSON reads; the names are the
    /// ones setClanAttributes sends.
    /// </summary>
    private class Attributes
    {
        public string description;
        public JoinType joinType;
        public int minLevel;
        public long minVP;
    }

    public string name = string.Empty;
    public string desc = string.Empty;
    public string ann = string.Empty;
    public JoinType join_type = JoinType.AnyoneCanJoin;
    public int min_level;
    public long min_vp;

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC; name and creation time together identify a clan.
    /// </summary>
    public long creation_time;

    public PlayerInfo owner_info;
    public List<ClanMemberState> members = new List<ClanMemberState>();
    public int members_count;

    public long exp;
    public long vp;

    /// <summary>
    /// Number of clan wars played.
    /// </summary>
    public long playedCW;

    public ClanWarState war;
    public ClanWarEnemyStats warStats;

    /// <summary>
    /// Who holds the lock on editing the war base.
    /// </summary>
    public ClanBaseState clanBase = new ClanBaseState();
    public ClanWarTrapsState trapsState;
    public ClanInventoryData clanInventory;

    public string seasonRef = string.Empty;
    public string seasonBoard = string.Empty;
    public DateTime seasonEnd;
    public string seasonEngaged = string.Empty;

    /// <summary>
    /// ClanStateVersioning brings older states up to date; see ClanStateVersion.
    /// </summary>
    public string version;

    /// <summary>
    /// A state whose owner and only member, as leader, is the given player. The caller fills in
    /// the attributes.
    /// </summary>
    public static ClanState CreateEmpty(PlayerInfo ownerInfo)
    {
        ClanState state = new ClanState();
        state.owner_info = ownerInfo;
        state.members.Add(new ClanMemberState { player_info = ownerInfo, rank = ClanMemberState.Rank.ClanLeader });
        state.members_count = state.members.Count;
        state.war = new ClanWarState();
        state.warStats = new ClanWarEnemyStats();
        state.clanInventory = new ClanInventoryData();
        return state;
    }

    /// <summary>
    /// Members by rank, highest first, then by VP, highest first. The sort is stable, so members
    /// with equal rank and VP keep their order.
    /// </summary>
    public void SortMembers()
    {
        List<ClanMemberState> sorted = members.OrderByDescending(m => (int)m.rank).ThenByDescending(m => m.vp).ToList();
        members.Clear();
        members.AddRange(sorted);
    }

    /// <summary>
    /// Takes description, join type and entry thresholds from the attributes text. Attributes the
    /// text lacks are reset to their defaults.
    /// </summary>
    public void FillAttributesFromJSON(string attributes)
    {
        Attributes parsed = JSONCodec.Decode<Attributes>(attributes, "Zenmetor.ContractKiller3.Game.Server.");
        if (parsed == null)
        {
            return;
        }
        desc = parsed.description ?? string.Empty;
        join_type = parsed.joinType;
        min_level = parsed.minLevel;
        min_vp = parsed.minVP;
    }
}
