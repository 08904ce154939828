using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Walks a clan war field: a rectangular matrix of cells read as a hex grid laid out by the
    /// field's orientation. It keeps a current coord, reads and writes the cell there and finds the
    /// six neighbours of it. Neighbour index 0 is the upper neighbour (Vertical) or the right one
    /// (Horizontal), and the indexes go round clockwise; ClanMapUtils stores bridges by these
    /// indexes.
    /// </summary>
    public class HexagonalFieldWalker<T> where T : ICell
    {
        public const int NeighboursCount = 6;

        // Offsets of the six neighbours, by orientation and by the parity of the column (Vertical)
        // or of the row (Horizontal).
        private static readonly Coord[] VerticalEven = { Coord.Up(), Coord.UpRight(), Coord.Right(), Coord.Down(), Coord.Left(), Coord.UpLeft() };
        private static readonly Coord[] VerticalOdd = { Coord.Up(), Coord.Right(), Coord.DownRight(), Coord.Down(), Coord.DownLeft(), Coord.Left() };
        private static readonly Coord[] HorizontalEven = { Coord.Right(), Coord.Down(), Coord.DownLeft(), Coord.Left(), Coord.UpLeft(), Coord.Up() };
        private static readonly Coord[] HorizontalOdd = { Coord.Right(), Coord.DownRight(), Coord.Down(), Coord.Left(), Coord.Up(), Coord.UpRight() };

        private readonly IMatrixModel<T> _model;
        private Coord _currentCoord = new Coord(0, 0);

        public HexagonalFieldWalker(IMatrixModel<T> model, HexFieldOrientation orientation)
        {
            _model = model;
            this.orientation = orientation;
        }

        public HexFieldOrientation orientation { get; private set; }

        public int width { get { return _model.width; } }

        public int height { get { return _model.height; } }

        public Coord currentCoord { get { return _currentCoord; } }

        /// <summary>
        /// The cell at the current coord. Reading or writing it off the field throws.
        /// </summary>
        public T currentCell
        {
            get { return _model[_currentCoord]; }
            set { _model[_currentCoord] = value; }
        }

        public void SetCurrentCoord(Coord coord)
        {
            _currentCoord = coord;
        }

        public bool IsValid(Coord coord)
        {
            return coord != null && _model.IsValid(coord);
        }

        /// <summary>
        /// The cell at coord, or the default (null for the cell classes) off the field.
        /// </summary>
        public T GetCell(Coord coord)
        {
            return IsValid(coord) ? _model[coord] : default(T);
        }

        /// <summary>
        /// The coord of the current cell's neighbour with the given index (0 to 5). It may lie off
        /// the field; check it with IsValid.
        /// </summary>
        public Coord GetNeighbourCoord(int index)
        {
            return GetNeighbourCoord(_currentCoord, index);
        }

        public Coord GetNeighbourCoord(Coord coord, int index)
        {
            return coord + GetOffsets(coord)[index];
        }

        /// <summary>
        /// The index under which coord finds neighbour, or -1 when the two are not neighbours.
        /// </summary>
        public int GetNeighbourIndex(Coord coord, Coord neighbour)
        {
            Coord[] offsets = GetOffsets(coord);
            for (int i = 0; i < offsets.Length; i++)
            {
                if ((coord + offsets[i]).Equals(neighbour))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Visits the cells row by row, each as the current cell, until the visitor returns true.
        /// Returns whether the visitor stopped the walk.
        /// </summary>
        public bool GoThroughAll(Func<T, bool> visitor)
        {
            for (int row = 0; row < _model.height; row++)
            {
                for (int col = 0; col < _model.width; col++)
                {
                    _currentCoord = new Coord(row, col);
                    if (visitor(_model[_currentCoord]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private Coord[] GetOffsets(Coord coord)
        {
            // "& 1" keeps the parity right for negative rows and columns too.
            if (orientation == HexFieldOrientation.Horizontal)
            {
                return (coord.row & 1) == 0 ? HorizontalEven : HorizontalOdd;
            }
            return (coord.col & 1) == 0 ? VerticalEven : VerticalOdd;
        }
    }
}
