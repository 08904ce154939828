/*
 * Static helpers over IReference. They cover lookups by type and level, and reading common
 * parameters as strings, numbers, bools and lists. They include a reflection-based reader that
 * builds objects from comma-separated "name-value" pairs. There are also helpers for filtering
 * purchases by platform, choosing base room sets and picking enemy appearance prefabs. Every typed
 * parameter getter goes through GetString or GetStringOrDefault, which pass the stored value to
 * reference.GetOverrideOrDefault, so overrides apply to all of them. Field lists and Parse methods
 * are cached per type in static dictionaries that live for the whole process.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model{
	public static class RefUtils
	{

		#region Common Parameters

		/// <summary>
		/// CommonRef id whose value is the id of the ShieldRef returned by GetDefeatShield.
		/// </summary>
		public const string DEFEAT_SHIELD_ID_PARAM_NAME = "shield_defeat";

		#endregion

		#region Collections

		/// <summary>
		/// Built lazily on the first list read and reused afterwards.
		/// </summary>
		private static Converter<string, float> _floatConvertor;
		private static Converter<string, int> _intConvertor;

		/// <summary>
		/// Returns the highest level among entries of the given type. Levels 1, 3 and 2 give 3. If
		/// no entry matches, or all levels are 0 or below, the result is 0.
		/// </summary>
		public static int GetMaxLevel<T>( IReference reference, string type ) where T : EntityRef, ILevelRef, ITypeRef
		{
			List< T > typedRef = reference.GetAll< T >().FindAll( ( r ) => r.type.Equals( type ) );
			int level = 0;

			foreach( var i in typedRef )
			{
				if( i.level > level )
				{
					level = i.level;
				}
			}

			return level;
		}

		/// <summary>
		/// Each distinct type appears once. HashSet enumeration order is not defined.
		/// </summary>
		public static IEnumerable< string > GetUniqueTypes< T >( IReference reference ) where T : EntityRef, ITypeRef
		{
			List< T > types = reference.GetAll< T >();

			return new HashSet< string >( types.ConvertAll< string >( unitRef => unitRef.type ) );
		}

		/// <summary>
		/// Returns the first entry matching both type and level, or null when none does.
		/// </summary>
		public static T Get< T >( IReference reference, string type, int level ) where T : EntityRef, ILevelRef, ITypeRef
		{
			return reference.GetAll< T >().Find( unitRef => unitRef.type.Equals( type ) && unitRef.level == level );
		}

		public static T Get< T >( IReference reference, string type ) where T : EntityRef, ITypeRef
		{
			return reference.GetAll< T >().Find( unitRef => unitRef.type.Equals( type ) );
		}

		#endregion

		#region Primitive types

		/// <summary>
		/// Get is used here, so the CommonRef must exist. The override is looked up under this id
		/// and the key "value".
		/// </summary>
		public static string GetString( this IReference reference, string id )
		{
			CommonRef commonRef = reference.Get< CommonRef >( id );
			return reference.GetOverrideOrDefault( id, "value", commonRef.value );
		}

		/// <summary>
		/// Find tolerates a missing entry. In that case defaultValue is what the override lookup
		/// falls back to.
		/// </summary>
		public static string GetStringOrDefault( this IReference reference, string id, string defaultValue = null )
		{
			CommonRef commonRef = reference.Find< CommonRef >( id );
			var value = commonRef == null ? defaultValue : commonRef.value;
			return reference.GetOverrideOrDefault( id, "value", value );
		}

		public static float GetFloat( IReference reference, string id )
		{
			// Parsed with the invariant culture, so "0.5" reads the same under any locale.
			return Single.Parse( GetString( reference, id ), System.Globalization.CultureInfo.InvariantCulture );
		}

		public static float GetFloatOrDefault( this IReference reference, string id, float defaultValue )
		{
			var value = GetStringOrDefault( reference, id, null );
			// Three cases. No value at all gives defaultValue. An empty string gives 0, even if
			// defaultValue is 5. Otherwise the string is parsed.
			return value != null ? value.Length > 0 ? Single.Parse( value, System.Globalization.CultureInfo.InvariantCulture ) : 0f : defaultValue;
		}

		public static int GetInt( this IReference reference, string id )
		{
			var value = GetString( reference, id );
			// An empty value gives 0. Other values are parsed with Int32.Parse.
			return value.Length > 0 ? Int32.Parse( value ) : 0;
		}

		public static int GetIntOrDefault( this IReference reference, string id, int defaultValue = 0 )
		{
			var value = GetStringOrDefault( reference, id, null );
			// Same three cases as GetFloatOrDefault: missing gives defaultValue, empty gives 0,
			// otherwise parsed.
			return value != null ? value.Length > 0 ? Int32.Parse( value ) : 0 : defaultValue;
		}

		public static long GetLong( IReference reference, string id )
		{
			var value = GetString( reference, id );
			return value.Length > 0 ? Int64.Parse( value ) : 0;
		}

		public static long GetLongOrDefault( IReference reference, string id, long defaultValue )
		{
			var value = GetStringOrDefault( reference, id, null );
			return value != null ? value.Length > 0 ? Int64.Parse( value ) : 0 : defaultValue;
		}

		public static bool GetBool( IReference reference, string id )
		{
			// Boolean.Parse accepts "true" and "false" in any case. An empty string throws, unlike
			// the numeric getters.
			return Boolean.Parse( GetString( reference, id ) );
		}

		public static bool GetBoolOrDefault( this IReference reference, string id, bool defaultValue )
		{
			string valueAsString = GetStringOrDefault( reference, id, null );
			// A missing value gives defaultValue. Any present value, empty included, goes to
			// Boolean.Parse.
			return valueAsString != null ? Boolean.Parse(valueAsString) : defaultValue;
		}

		#endregion

		#region Arrays

		public static List< string > GetListOfString( IReference reference, string id )
		{
			// Items are separated by semicolons. A missing or empty value gives an empty list.
			// Items are not trimmed, so "a; b" gives "a" and " b".
			string value = GetStringOrDefault( reference, id, String.Empty );
			if ( String.IsNullOrEmpty( value ) )
			{
				return new List< string >();
			}
			return value.Split( ';' ).ToList();
		}

		public static List< float > GetListOfFloat( IReference reference, string id )
		{
			List< string > strings = GetListOfString( reference, id );

			if ( _floatConvertor == default( Converter< string, float > ) )
			{
				// Commas become dots before the invariant-culture parse, so "1,5;2" yields [1.5,
				// 2].
				_floatConvertor =
					( string s ) => { return Single.Parse( s.Replace( ',', '.' ), System.Globalization.CultureInfo.InvariantCulture ); };
			}

			return strings.ConvertAll< float >( _floatConvertor ).ToList();
		}

		public static List< int > GetListOfInt( IReference reference, string id )
		{
			List< string > strings = GetListOfString( reference, id );

			if ( _intConvertor == default( Converter< string, int > ) )
			{
				// No separator handling here: "1,5" fails to parse as an int.
				_intConvertor = ( string s ) => { return Int32.Parse( s ); };
			}

			return strings.ConvertAll< int >( _intConvertor ).ToList();
		}

		#endregion

		#region General Parameters

		public static ShieldRef GetDefeatShield( IReference reference )
		{
			// Reads the shield id from the common parameter named by DEFEAT_SHIELD_ID_PARAM_NAME,
			// then resolves that id as a ShieldRef.
			return reference.Get< ShieldRef >( GetString( reference, DEFEAT_SHIELD_ID_PARAM_NAME ) );
		}

		#endregion

		#region Reflection cach

		/// <summary>
		/// Filled on first use per type and never cleared. A null Parse method is cached too.
		/// </summary>
		private static readonly Dictionary< Type, FieldInfo[] > _cachedFields = new Dictionary< Type, FieldInfo[] >();
		private static readonly Dictionary< Type, MethodInfo > _cachedParseMethod = new Dictionary< Type, MethodInfo >();
		private static readonly Type[] _parseTypes = new[] { typeof ( string ) };
		/// <summary>
		/// One shared argument array for every Parse call in LoadObject. Its single slot is
		/// overwritten before each invoke.
		/// </summary>
		private static readonly object[] _oneArgArr = new object[ 1 ];

		#endregion

		/// <summary>
		/// Trims the text, removes one space on either side of each comma, then splits on commas.
		/// "a , b,c " becomes ["a","b","c"]. A null or empty text gives an empty array.
		/// </summary>
		public static string[] HumanListToArray( this string text )
		{
			return
				string.IsNullOrEmpty(text)
					? new string[ 0 ]
					: text.Trim()
						.Replace( ", ", "," )
						.Replace( " ,", "," )
						.Split( ',' );
		}

		#region Reflection Magic

		/// <summary>
		/// One "name-value" token. Only the first two '-' separated parts are kept, so "x-a-b"
		/// gives the value "a". A token without '-' throws IndexOutOfRangeException.
		/// </summary>
		private class Pair
		{
			public string Name;
			public string Value;

			public Pair( string fromString )
			{
				var pair = fromString.Split( '-' );
				Name = pair[ 0 ];
				Value = pair[ 1 ];
			}
		}

		/// <summary>
		/// Finds a public Parse(string) method on the field's type. The result is null when there
		/// is none, as for string fields.
		/// </summary>
		private static MethodInfo GetParseMethod( FieldInfo fieldInfo )
		{
			var type = fieldInfo.FieldType;

			MethodInfo methodInfo;
			if ( _cachedParseMethod.TryGetValue( type, out methodInfo ) )
			{
				return methodInfo;
			}

			methodInfo = type.GetMethod( "Parse", _parseTypes );

			_cachedParseMethod.Add( type, methodInfo );

			return methodInfo;
		}

		private static FieldInfo[] GetFields( Type type )
		{
			FieldInfo[] result;
			if ( _cachedFields.TryGetValue( type, out result ) )
			{
				return result;
			}

			// Public instance fields only. Properties are not filled.
			result = type.GetFields( BindingFlags.Instance | BindingFlags.Public );

			_cachedFields.Add( type, result );

			return result;
		}

		/// <summary>
		/// Builds one T by consuming one pair per public field, in the order reflection returns the
		/// fields, and moves pointer forward by that count. Pair names are never checked against
		/// field names. Enums go through EnumParseCache. Types with Parse(string) are parsed with
		/// it. Anything else gets the raw string. For Point, "value-10,result-3" gives value 10 and
		/// result 3, and pointer goes from 0 to 2.
		/// </summary>
		private static T LoadObject< T >( Pair[] pairs, ref int pointer ) where T : new()
		{
			var result = new T();
			var fields = GetFields( typeof ( T ) );
			foreach( 
				var f in
				fields
				)
			{
				var parseMethod = GetParseMethod( f );
				if( f.FieldType.IsEnum )
				{
					f.SetValue( result, EnumParseCache.Parse( f.FieldType, pairs[ pointer ].Value ) );
				}
				else if ( parseMethod != default( MethodInfo ) )
				{
					_oneArgArr[0] = pairs[ pointer ].Value;
					var parsedValue = parseMethod.Invoke( null, _oneArgArr );
					f.SetValue( result, parsedValue );
				}
				else
				{
					f.SetValue( result, pairs[ pointer ].Value );
				}

				pointer++;
			}

			return result;
		}

		/// <summary>
		/// Empty segments are dropped, so a trailing comma is harmless. Objects are read back to
		/// back until the pairs run out. If the pair count is not a multiple of the field count,
		/// the last object runs past the array and throws.
		/// </summary>
		public static List< T > ReadAll< T >( string convertedList ) where T : new()
		{
			var result = new List< T >();

			if( string.IsNullOrEmpty( convertedList ) )
			{
				return result;
			}

			var pairs =
				convertedList.Split( ',' )
				.Where( s => s.Length > 0 )
				.Select( s => new Pair( s ) )
				.ToArray();

			for( var i = 0; i < pairs.Length; )
			{
				result.Add( LoadObject< T >( pairs, ref i ) );
			}

			return result;
		}

		#endregion

		#region Store

		public static bool IsExistsIAP(IReference reference, string productId, PlatformType platform)
		{
			return FindIAPRefByPlatform(reference, productId, platform) != null ;
		}

		public static IAPRef FindIAPRefByPlatform(IReference reference, string productId, PlatformType platform)
		{
			// Returns the first visible entry whose overridable product id equals productId, or
			// null.
			return FindAllIAPRefsByPlatform(reference, platform).FirstOrDefault(i => i.Get_product_id() == productId);
		}

		/// <summary>
		/// Only IOS and ANDROID filter entries. Every other platform gets an empty list.
		/// </summary>
		public static List<IAPRef> FindAllIAPRefsByPlatform(IReference reference, PlatformType platform)
		{
			List<IAPRef> iaps = new List<IAPRef>();
			switch (platform)
			{
				case PlatformType.IOS:
				iaps = reference.GetAll<IAPRef>().FindAll(i => i.hidden_for_ios == false);
				break;
				case PlatformType.ANDROID:
				iaps = reference.GetAll<IAPRef>().FindAll(i => i.hidden_for_android == false);
				break;
			}
			return iaps;
		}

		#endregion Store

		#region Base Rooms

		/// <summary>
		/// Picks a room set uniformly from the current group. The group must have at least one room
		/// set: with none, Random.Range(0, 0) returns 0 and indexing the empty list throws.
		/// </summary>
		public static string GetRandomBaseRoomSetId(this IReference reference, UpgradesData baseUpgrades)
		{
			string currentGroupId = GetCurrentBaseRoomSetGroupId(reference, baseUpgrades);
			var roomsOfGroup = reference.GetAll<BaseRoomSetRef>().FindAll(r => r.group_id.Equals(currentGroupId));
			int randInd = UnityEngine.Random.Range(0, roomsOfGroup.Count);
			return roomsOfGroup[randInd].id;
		}

		/// <summary>
		/// Returns the id of the highest-level group whose required upgrades are all met, or null
		/// when none qualifies. A requirement is met if its id is among the owned upgrade ids. It
		/// is also met if the owned upgrade for the same parameter has strictly more parent levels
		/// than the required one: owned 3 against required 2 passes, owned 2 does not. Because the
		/// level comparison is strict, ties keep the group that came first.
		/// </summary>
		public static string GetCurrentBaseRoomSetGroupId(IReference reference, UpgradesData baseUpgrades)
		{
			string maxLevelGroupId = null;
			int maxLevel = Int32.MinValue;

			foreach (var group in reference.GetAll<BaseRoomSetGroupRef>())
			{
				bool isAvailable = true;
				foreach (string reqUpgradeId in group.GetRequiredUpgrades())
				{
					// The values of baseUpgrades are owned upgrade ids, and its keys are parameter
					// types, as GetUpgradeByType shows.
					if (!baseUpgrades.ContainsValue(reqUpgradeId))
					{
						var upgradeRequirement = reference.Get<BaseUpgradeRef>(reqUpgradeId);
						UpgradeRef existingUpgrade = GetUpgradeByType(reference, upgradeRequirement.parameter_id, baseUpgrades);
						if (existingUpgrade != null)
						{
							isAvailable = existingUpgrade.parent_levels_count > upgradeRequirement.parent_levels_count;
						}
						else
						{
							isAvailable = false;
						}

						if (!isAvailable)
						{
							break;
						}
					}
				}

				if (isAvailable && group.level > maxLevel)
				{
					maxLevel = group.level;
					maxLevelGroupId = group.id;
				}
			}

			return maxLevelGroupId;
		}

		/// <summary>
		/// Returns null when nothing is owned for that parameter.
		/// </summary>
		public static UpgradeRef GetUpgradeByType(IReference reference, UpgradeType parameter_id, UpgradesData upgrades)
		{
			string targetId;
			if( upgrades.TryGetValue(parameter_id, out targetId))
			{
				return reference.Get<UpgradeRef>(targetId);
			}

			return null;
		}

		public static string GetSentryGunPrefabForSetting(string enemy_tag, string navmesh_id, IReference iReference)
		{
			// Takes the first appearance matching both navmesh and enemy tag. A match must exist,
			// since its prefab_id is read directly.
			var sgRef = iReference.GetAll<SentryGunAppearanceRef>().Find(app =>
				app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
			return sgRef.prefab_id;
		}

		public static string GetDronePrefabForSetting(string enemy_tag, string navmesh_id, IReference iReference)
		{
			var dRef = iReference.GetAll<DroneAppearanceRef>().Find(app =>
				app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
			return dRef.prefab_id;
		}

		/// <summary>
		/// Each body part is picked independently. A slot whose set id is empty gets an empty
		/// string.
		/// </summary>
		public static Bodyparts GetBodypartsForSetting(string enemy_tag, string navmesh_id, IReference iReference)
		{
			Bodyparts bodyparts = new Bodyparts();
			EnemyAppearanceRef eRef = iReference.GetAll<EnemyAppearanceRef>().Find(app =>
				app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);

			bodyparts.Body = !string.IsNullOrEmpty(eRef.bodies_set_id) ? GetRandomPartPrefab(eRef.bodies_set_id, iReference) : string.Empty;
			bodyparts.Legs = !string.IsNullOrEmpty(eRef.legs_set_id) ? GetRandomPartPrefab(eRef.legs_set_id, iReference) : string.Empty;
			bodyparts.Head = !string.IsNullOrEmpty(eRef.heads_set_id) ? GetRandomPartPrefab(eRef.heads_set_id, iReference) : string.Empty;

			return bodyparts;
		}

		private static string GetRandomPartPrefab(string bodypart_id, IReference iReference)
		{
			BodyPartsSetRef bRef = iReference.Get<BodyPartsSetRef>(bodypart_id);
			// Random.Range with int bounds excludes the maximum, so every prefab in the set can be
			// picked.
			return bRef.parts_prefabs[UnityEngine.Random.Range(0, bRef.parts_prefabs.Count)];
		}

		/// <summary>
		/// True when every element of subList is in list. Duplicates are ignored, and an empty
		/// subList gives true.
		/// </summary>
		private static bool ListContainsSubList(IEnumerable<string> list, IEnumerable<string> subList)
		{
			IEnumerable<string> exceptList = subList.Except(list);
			return !exceptList.Any();
		}

		#endregion Base Rooms
	}
}
