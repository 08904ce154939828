namespace SettlersEngine
{
    /// <summary>
    /// A simple 2 dimensional point implementation.
    /// 
    /// For better performance use int for the points rather than some other measurement.
    /// For example, if you were using this code to track a unit in a game where each tile is 
    /// 32 pixels you could perhaps measure position in tiles rather than pixels: 
    /// Instead of (64, 128) for tile coordinates you would have (2, 4).
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// The x-coordinate for this point.
        /// </summary>
        public readonly int X;

        /// <summary>
        /// The y-coordinate for this point.
        /// </summary>
        public readonly int Y;

        /// <summary>
        /// Create a point with the specified coordinates.
        /// </summary>
        /// <param name="x">The x-coordinate for the point.</param>
        /// <param name="y">The y-coordinate for the point.</param>
        public Point(int x, int y)
        {
            // Both fields are readonly, so a Point can't change after construction. Being a
            // struct, it is copied by value when assigned or passed.
            X = x;
            Y = y;
        }
    }
}
