using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
		/// <summary>
		/// Used to get around the performance hit on the .NET parse method.
		/// </summary>
		public static class EnumParseCache
		{
	
				static readonly Dictionary<Type, Dictionary<string, object>> _cache = new Dictionary<Type, Dictionary<string, object>> ();
	
				/// <summary>
				/// Cached enum parser to work around .NET garbage
				/// </summary>
				/// <param name="enumType">Enum type to parse.</param>
				/// <param name="enumName">Enum name to parse.</param>
			  public static object Parse (Type enumType,string enumName)
				{
						Dictionary<string, object> enums;
			
						// One name table per enum type, created on first use.
						if (!_cache.TryGetValue (enumType, out enums)) {
							enums = new Dictionary<string, object> ();
								_cache.Add (enumType, enums);
						}
			
						string name = enumName;
			
						object value;
						// Keyed by the exact string while Enum.Parse ignores case, so "Red" and
						// "red" get separate entries with the same value. Names that fail to parse
						// throw and are not cached.
						if (!enums.TryGetValue (name, out value)) {
								value = Enum.Parse (enumType, enumName, true);
								enums.Add (name, value);
						}
						return value;
				}		
				
		}
}
