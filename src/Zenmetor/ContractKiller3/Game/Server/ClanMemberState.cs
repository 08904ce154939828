using System;
using System.Collections.Generic;
using zenmetor.Gluon;

/// <summary>
/// One member of a clan as the clan server keeps it: who the player is, the rank in the clan, and
/// the player's figures that the clan screens and the war base show (level, VP, powers, traps).
/// </summary>
[Serializable]
public class ClanMemberState
{
    /// <summary>
    /// Ranks are compared as numbers (ClanRules): a higher value means more authority. The values
    /// are the thresholds the permission checks use: at least 50 may change war slots, above 50
    /// may equip a base map, 100 is the leader.
    /// </summary>
    public enum Rank
    {
        Member = 0,
        Officer = 50,
        ClanLeader = 100
    }

    public PlayerInfo player_info;
    public Rank rank = Rank.Member;
    public int level;
    public long vp;

    public long attackPower;
    public long basePower;
    public long supportDronePower;

    /// <summary>
    /// Trap id to level; the player's own levels are copied here when they change.
    /// </summary>
    public Dictionary<string, int> trapLevels = new Dictionary<string, int>();

    /// <summary>
    /// The member's player attributes on the clan server.
    /// </summary>
    public List<PlayerAttribute> Attributes = new List<PlayerAttribute>();
}
