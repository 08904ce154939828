/*
 * Score threshold reward whose store item list can be rebuilt from the drop entries of its drop
 * group.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class ScoreRewardRef : EntityRef, IOverridableRef
    {
		public long score;
		public List<string> storeItems = new List<string>();
		public float progress;
        public string drop_group;

        public void Refresh()
        {
            // Keeps enabled drops of this group whose item id is non-empty and not "none" in any
            // letter case, so "NONE" is skipped; the ids found replace storeItems.
            List<DropRef> dropRefs = reference.GetAll<DropRef>().FindAll(d =>
                        d.Get_enabled() &&
                        d.Get_dropGroup() == drop_group &&
                        !String.IsNullOrEmpty(d.Get_storeItemId()) &&
                        d.Get_storeItemId().ToLower() != "None".ToLower());
            storeItems = dropRefs.ConvertAll<string>(d => d.Get_storeItemId());
        }
    }
}
