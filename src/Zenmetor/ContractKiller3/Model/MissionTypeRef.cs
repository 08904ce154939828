using System;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// MissionType: Each of these describes one type of mission from the mission types file.
    /// </summary>
    public class MissionTypeRef : EntityRef
    {
        /// <summary>
        /// temporary variable that indicates if the mission can be replayed
        /// </summary>
    	public bool replayable;
        /// <summary>
        /// Path to foreground background textures.
        /// </summary>
    	public string bgName;

        protected bool Equals(MissionTypeRef other)
        {
            // Equality uses only these two fields, not the id.
            return replayable == other.replayable && string.Equals(bgName, other.bgName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MissionTypeRef) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For example, replayable=true with a null bgName gives 1*397 = 397.
                return (replayable.GetHashCode()*397) ^ (bgName == null ? 0 : bgName.GetHashCode());
            }
        }
    }
}
