using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Zenmetor.JSON
{
	/// <summary>
	/// The game's JSON: server command replies and pushes, the game state (stored, compared and
	/// cloned through JSON) and other saved data. The JSON work is done by Newtonsoft.Json; the
	/// mapping follows the engine's own serialization rules:
	/// - the data are fields: public fields, and private ones marked [SerializeField];
	///   [NonSerialized] fields and callbacks (delegates) are left out; readonly fields are read
	///   back too (Coord);
	/// - public properties with a public getter and setter are data too (ServerPushPacket), other
	///   properties are not (computed values, ClanWarsCellData.coord);
	/// - [JsonProperty("key")] renames a field;
	/// - where a value's class is not the declared one (a list of an abstract class), Encode writes
	///   its class as "$type", without the namespace: "AchievementProgress_String",
	///   "Cmd_load+Response" for a nested class. Decode looks such a name up as
	///   typeNamespacePrefix + name among the game's own classes, so the classes of one data set
	///   stay in one namespace ("Zenmetor.ContractKiller3.Game.Server." for the server's data).
	/// </summary>
	public static class JSONCodec
	{
		/// <summary>
		/// withTypeNames: write "$type" where a value's class is not the declared one, so Decode
		/// rebuilds the same classes (every caller wants this).
		/// </summary>
		public static string Encode(object value, bool withTypeNames)
		{
			JsonSerializerSettings settings = CreateSettings(null);
			settings.TypeNameHandling = withTypeNames ? TypeNameHandling.Auto : TypeNameHandling.None;
			return JsonConvert.SerializeObject(value, settings);
		}

		/// <summary>
		/// Reads json as a T. Throws on text that is not JSON or doesn't fit T.
		/// </summary>
		public static T Decode<T>(string json, string typeNamespacePrefix)
		{
			JsonSerializerSettings settings = CreateSettings(typeNamespacePrefix);
			settings.TypeNameHandling = TypeNameHandling.Auto;
			settings.MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead;
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		/// <summary>
		/// Decode of a value whose root is a list or a map (asList), as player attributes are. The
		/// shape of the root is read from T, so both kinds of root take the same way.
		/// </summary>
		public static T Decode<T>(string json, bool asList, string typeNamespacePrefix)
		{
			return Decode<T>(json, typeNamespacePrefix);
		}

		private static JsonSerializerSettings CreateSettings(string typeNamespacePrefix)
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ContractResolver = FieldsContractResolver.instance;
			settings.SerializationBinder = new ShortNameBinder(typeNamespacePrefix);
			// A field's value is replaced, not merged into the list its initializer made.
			settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			settings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
			return settings;
		}

		#region Mapping

		private class FieldsContractResolver : DefaultContractResolver
		{
			// One instance, so Newtonsoft's contract cache is shared by every call.
			public static readonly FieldsContractResolver instance = new FieldsContractResolver();

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();

				// Base classes first, then each class's members in the order they are declared.
				List<Type> hierarchy = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					hierarchy.Insert(0, t);
				}

				const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				foreach (Type t in hierarchy)
				{
					foreach (FieldInfo field in t.GetFields(declared))
					{
						if (IsData(field))
							members.Add(field);
					}

					foreach (PropertyInfo property in t.GetProperties(declared))
					{
						if (IsData(property))
							members.Add(property);
					}
				}

				return members;
			}

			protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);

				JsonPropertyAttribute name = (JsonPropertyAttribute)Attribute.GetCustomAttribute(member, typeof(JsonPropertyAttribute));
				if (name != null)
					property.PropertyName = name.propertyName;

				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					property.Readable = true;
					property.Writable = true;
					// Plain reflection writes readonly fields as well.
					if (field.IsInitOnly)
						property.ValueProvider = new ReflectionValueProvider(field);
				}

				return property;
			}

			private static bool IsData(FieldInfo field)
			{
				// Skips the hidden fields behind auto-properties; those properties are judged
				// themselves.
				if (field.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
					return false;

				if (field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
					return false;

				return field.IsPublic
					|| field.IsDefined(typeof(UnityEngine.SerializeField), true)
					|| field.IsDefined(typeof(JsonPropertyAttribute), true);
			}

			private static bool IsData(PropertyInfo property)
			{
				if (property.GetIndexParameters().Length != 0 || typeof(Delegate).IsAssignableFrom(property.PropertyType))
					return false;

				if (property.IsDefined(typeof(JsonPropertyAttribute), true))
					return property.CanRead && property.CanWrite;

				MethodInfo getter = property.GetGetMethod(false);
				MethodInfo setter = property.GetSetMethod(false);
				return getter != null && setter != null;
			}
		}

		private class ShortNameBinder : ISerializationBinder
		{
			private readonly string _typeNamespacePrefix;

			public ShortNameBinder(string typeNamespacePrefix)
			{
				_typeNamespacePrefix = typeNamespacePrefix ?? string.Empty;
			}

			public void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				assemblyName = null;
				typeName = string.IsNullOrEmpty(serializedType.Namespace)
					? serializedType.FullName
					: serializedType.FullName.Substring(serializedType.Namespace.Length + 1);
			}

			/// <summary>
			/// Only the game's own classes are made from a name in the data.
			/// </summary>
			public Type BindToType(string assemblyName, string typeName)
			{
				Assembly game = typeof(JSONCodec).Assembly;
				Type type = game.GetType(_typeNamespacePrefix + typeName, false) ?? game.GetType(typeName, false);
				if (type == null)
				{
					throw new JsonSerializationException(string.Format("JSONCodec: no class {0}{1} in the game", _typeNamespacePrefix, typeName));
				}
				return type;
			}
		}

		#endregion
	}
}
