using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.Diagnostics
{
    /// <summary>
    /// Positions of the hexes of a clan war field in the local space of the field: x grows with
    /// the column, y falls with the row (rows run down the screen). A step between neighbouring
    /// hexes is three quarters of the hex size across the interlocked side and the full size across
    /// the other, plus the padding. The layout matches the neighbours of HexagonalFieldWalker.
    /// </summary>
    public static class HexagonUtils
    {
        public static Vector3 ToVec3(Coord coord, HexFieldOrientation orientation, Vector2 cellSize, float padding)
        {
            return ToVec3(orientation, cellSize, padding, coord.row, coord.col);
        }

        /// <summary>
        /// For example, a Vertical field with 100x80 hexes and no padding puts (0,1) at (75,-40)
        /// and (1,0) at (0,-80).
        /// </summary>
        public static Vector3 ToVec3(HexFieldOrientation orientation, Vector2 cellSize, float padding, int row, int col)
        {
            if (orientation == HexFieldOrientation.Horizontal)
            {
                float stepX = cellSize.x + padding;
                float stepY = cellSize.y * 0.75f + padding;
                // Odd rows are shifted right by half a hex.
                float shift = (row & 1) == 0 ? 0f : stepX * 0.5f;
                return new Vector3(col * stepX + shift, -row * stepY, 0f);
            }
            else
            {
                float stepX = cellSize.x * 0.75f + padding;
                float stepY = cellSize.y + padding;
                // Odd columns are shifted down by half a hex.
                float shift = (col & 1) == 0 ? 0f : stepY * 0.5f;
                return new Vector3(col * stepX, -(row * stepY + shift), 0f);
            }
        }
    }
}
