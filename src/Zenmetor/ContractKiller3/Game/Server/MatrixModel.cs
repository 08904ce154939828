/*
 * Fixed-size grid stored as one flat row-major list, readable by Coord or by row and column. The
 * constructor rejects non-positive sizes and keeps the passed list itself. The list's length is
 * therefore expected to be rows times cols, and outside changes to the list show through matrix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class MatrixModel<TCell> : ICoordIndexable<TCell>, IRowColIndexable<TCell>, IMatrixModel<TCell>, IFieldSize where TCell : ICell 
    {
        [SerializeField]
        protected List<TCell> _matrix;

        [SerializeField]
        protected int _width;

        [SerializeField]
        protected int _height;

        public MatrixModel()
        {
        }

        public MatrixModel(int rows, int cols, List<TCell> cells)
        {
            if (rows <= 0 || cols <= 0)
            {
                throw new System.InvalidOperationException("Rows and Cols should be > 0");
            }

            _width = cols;
            _height = rows;

            _matrix = cells;
        }

        /// <summary>
        /// width is the column count and height is the row count.
        /// </summary>
        public int width
        {
            get { return _width; }
        }

        public int height
        {
            get { return _height; }
        }

        public TCell this[Coord coord]
        {
            get { return this[coord.row, coord.col]; }
            set { this[coord.row, coord.col] = value; }
        }

        /// <summary>
        /// No bounds check is made here, so call IsValid first. A column past width lands in
        /// another row: with width 4, (0,5) reads index 5, which is the cell at (1,1).
        /// </summary>
        public TCell this[int row, int col]
        {
            get { return _matrix[GetIndexFromCoord(row, col)]; }
            set { _matrix[GetIndexFromCoord(row, col)] = value; }
        }

        public bool IsValid(Coord coord)
        {
            if( coord.row < 0 || coord.row >= height || coord.col < 0 || coord.col >= width )
            {
                return false;
            }

            return true;
        }

        public List<TCell> matrix { get { return _matrix; } }

        /// <summary>
        /// Example: with width 4, (2,1) maps to index 9.
        /// </summary>
        private int GetIndexFromCoord(int row, int col)
        {
            return row * width + col;
        }
    }
}
