namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Location: The X,Y location in the Strategic Map of a mission.
    /// </summary>
    public class LocationRef : EntityRef
    {
        /// <summary>
        /// Tile X
        /// </summary>
        public int x;
        /// <summary>
        /// Tile Y
        /// </summary>
        public int y;

        /// <summary>
        /// Equality looks only at the tile coordinates. Two records with different ids at the same
        /// tile are equal.
        /// </summary>
        protected bool Equals(LocationRef other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((LocationRef) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For example, (1,2) hashes to 397^2 = 399.
                return (x*397) ^ y;
            }
        }
    }
}
