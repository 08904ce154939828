/*
 * Maps an amount of one conversion type to a result in another. Points are read from a packed
 * string on caching, and a premium modifier can be overridden.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
	public class ConversionRef : EntityRef
	{
		public ConversionType from_type;
		public ConversionType to_type;
		
		public List<Point> points = new List<Point>();

		public string convertedList;
		
		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			// Each Point takes two consecutive name-value pairs, as in "value-10,result-3". The
			// points are sorted ascending by value. A null or empty string yields no points.
			points = RefUtils.ReadAll<Point>( convertedList ).OrderBy( x => x.value ).ToList();
		}
		public class Point
		{
			public int value;
			public int result;
		}

		public float premium_modifier { get; set; }

		public float Get_premium_modifier()
		{
			return GetOverrideOrDefault("premium_modifier", premium_modifier);
		}
	}
}
