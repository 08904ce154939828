using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A subtype of <see cref="MissionRef">mission ref</see> to distinct PVP Walled Garden bots from
    /// common PVE missions.
    /// </summary>
    public class PVPWalledGardenBotRef : MissionRef
    {
        /// <summary>
        /// These fields hide the inherited VP-like members with the same names, so code holding a
        /// MissionRef does not see them.
        /// </summary>
        public int order;

        public List<string> names;

        public int level;

        public int VP;

        public string room_set_id;

        public string unit_set_id;

        /// <summary>
        /// This value is used to seek the most appropriate bot's profile.
        /// It gets compared to EP of a player.
        /// </summary>
        public int power;

        /// <summary>
        /// Empty on purpose: bots skip the mission lookups, so mission_type_ref, chapter_ref and
        /// the others stay null for bots.
        /// </summary>
        override public void Refresh()
        {
        }
    }
}
