using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// MissionsSets: A group of missions which all are the part of another category like a part of a story or all the events 
    ///   or is a bonus / limited missin pack for a limited time.
    /// </summary>
	public class MissionsSetRef : EntityRef, IAlwaysAddableRef, IOverridableRef
    {
        /// <summary>
        /// List of missions for this mission set.
        /// </summary>
        public List<MissionRef> missions {get; private set;}

        public void Refresh()
        {
            // Sort uses MissionRef.CompareTo, which orders the missions by mission_number because
            // they all share this set id.
            missions = reference.GetAll<MissionRef>().Where(m => m.missions_set_id == id).ToList();
            missions.Sort();
        }
    }
}
