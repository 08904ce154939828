using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Describes a bot. Makes the profile of a bot set up enough
    /// and choose easier.
    /// </summary>
    public class BotRef : EntityRef
    {
        /// <summary>
        /// Display name of the bot.
        /// </summary>
        public string name;

        /// <summary>
        /// Victory Points that are given to player 
        /// to the end of match or gained during the match.
        /// </summary>
        public int VP;

        /// <summary>
        /// Given to player at the end of match or gained during the match 
        /// </summary>
        public int score;

        public string room_set_id;

        public string unit_set_id;

        /// <summary>
        /// TC is assumed to be
        /// infinite (since one who spends has zero gain) 
        /// unless one actually won the event and its reward was TC.
        /// </summary>
        public const int tcSupply = 0;

        public int tcVault;

        /// <summary>
        /// Action points are assumed to be infinite.
        /// </summary>
        public const int AP = 0;

        /// <summary>
        /// All the setups must have the same weapons list starting from first
        /// to the last. The rest of lists must always be not more than one and equal between the instances.
        /// Total length of the owned weapons list will be summ of all lengths (then the excessive will be removed) 
        /// </summary>
        public List<string> weapons;

        public List<string> weapon_upgrades;

        public List<string> base_upgrades;
    }
}
