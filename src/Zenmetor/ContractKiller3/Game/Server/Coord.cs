/*
 * Integer row/column pair for 2D grids, used both as a position and as an offset. ToString renders
 * the pair as row_col and caches the text, the string constructor parses that same format back,
 * and ClanWarTrapsState uses the text as a dictionary key. Equality and hashing depend only on row
 * and col. The static helpers return unit offsets in which up is row -1, and every operator works
 * component by component.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Contains a epoint for some 2D grid
	/// </summary>
	public class Coord : IEquatable<Coord>
	{
        public Coord()
        {
            // for deserialization
        }

        /// <summary>
        /// Parses the ToString format; for example, 3_7 gives row 3 and col 7. Text with no
        /// underscore or with a non-numeric part throws.
        /// </summary>
        public Coord(string coord)
        {
            var parts = coord.Split( new [] {'_'} );
            row = int.Parse( parts[0] );
            col = int.Parse( parts[1] );
        }

		public Coord(uint row, uint col)
		{
			this.row = (int)row;
			this.col = (int)col;
		}

        public Coord(int row, int col)
		{
			this.row = row;
			this.col = col;
		}
	
		public bool Equals(Coord other)
		{
			if (other == null)
			{
				return false;
			}

            return row == other.row
             && col == other.col;
		}

        public override bool Equals(object obj)
        {
            return Equals(obj as Coord);
        }

		/// <summary>
		/// Up left coordinate offset
		/// </summary>
        public static Coord UpLeft() { return new Coord(-1, -1);}
		/// <summary>
		/// Left coordinate offset
		/// </summary>
        public static Coord Left() { return new Coord(0, -1);}
		/// <summary>
		/// Down left coordinate offset
		/// </summary>
        public static Coord DownLeft() { return new Coord( 1, -1);}
		/// <summary>
		/// Right coordinate offset
		/// </summary>
        public static Coord Right() { return new Coord(0, 1);}
		/// <summary>
		/// Up right coordinate offset
		/// </summary>
        public static Coord UpRight() { return new Coord( -1, 1);}
		/// <summary>
		/// Down right coordinate offset
		/// </summary>
        public static Coord DownRight() { return new Coord( 1, 1);}
		/// <summary>
		/// Up coordinate offset
		/// </summary>
        public static Coord Up() { return new Coord( -1, 0);}
		/// <summary>
		/// Down coordinate offset
		/// </summary>
        public static Coord Down() { return new Coord( 1, 0);}

        /// <summary>
        /// Built on the first ToString call and reused after that; row and col are readonly, so the
        /// text can't go stale.
        /// </summary>
        string _cachedStringValueInternal;

        private string _cachedStringValue
        {
            get
            {
                if( _cachedStringValueInternal == null )
                {
                    CacheStringValue();
                }

                return _cachedStringValueInternal;
            }
        }

        void CacheStringValue()
        {
            _cachedStringValueInternal = string.Format( "{0}_{1}", row, col );
        }

        public override string ToString()
        {
            return _cachedStringValue;
        }

        /// <summary>
        /// Example: (3,4) gives 25, and Magnitude then gives 5.
        /// </summary>
        public float SqrMagnitude()
        {
            return row*row + col*col;
        }

        public float Magnitude()
        {
            return (float)Math.Sqrt( SqrMagnitude() );
        }

		public static Coord operator + (Coord a, Coord b)
		{
	    	return new Coord(a.row + b.row, a.col + b.col);
		}
		public static Coord operator - (Coord a, Coord b)
		{
			return new Coord(a.row - b.row, a.col - b.col);
		}
		/// <summary>
		/// Multiplies component by component rather than taking a dot product: (2,3)*(4,5) is
		/// (8,15).
		/// </summary>
		public static Coord operator *(Coord a, Coord b)
		{
			return new Coord(a.row * b.row, a.col * b.col);
		}
		/// <summary>
		/// Integer division per component, truncating toward zero; for example, (7,-7)/(2,2) is
		/// (3,-3). A zero component in b throws DivideByZeroException.
		/// </summary>
		public static Coord operator / (Coord a, Coord b)
		{
			return new Coord(a.row / b.row, a.col / b.col);
		}

        private static int RotateLeft(int value, int count)
        {
            return (value << count) | (value >> (32 - count));
        }

        /// <summary>
        /// Example: (1,2) gives 1*397 XOR 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (row * 397) ^ col;
            }
        }

	    public readonly int row;
	    public readonly int col;
	}
}
