// Part of the engine stand-in (UnityEngine): reads a ScriptableObject asset from JSON, with the engine's serialization
// rules: public fields and [SerializeField] private fields (no properties), nested serializable classes, lists and
// arrays, enums by name or number. A field referring to another asset holds its Resources path as a string.
// An optional "$type" member names the asset's class, for loads that don't give a type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class AssetJson
	{
		const string TypeMember = "$type";

		static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new FieldContractResolver(),
			Converters = new List<JsonConverter> { new StringEnumConverter(), new AssetReferenceConverter(), new AnimationCurveConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None
		});

		internal static Type DeclaredType(string json)
		{
			JObject root;
			try
			{
				root = JObject.Parse(json);
			}
			catch (JsonException)
			{
				return null;
			}
			JToken token;
			if (!root.TryGetValue(TypeMember, out token) || token.Type != JTokenType.String) return null;
			return FindType((string)token);
		}

		internal static ScriptableObject Load(Type type, string json, string file)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
					_serializer.Populate(reader, so);
			}
			catch (JsonException e)
			{
				throw new InvalidDataException("Asset " + file + " does not match " + type.FullName + ": " + e.Message, e);
			}
			so.OnCreated();
			return so;
		}

		/// <summary>The prefab being read: a reference written "#child/path" is found inside it.</summary>
		[ThreadStatic] internal static GameObject PrefabRoot;

		internal static void Populate(object target, JToken json)
		{
			using (JsonReader reader = json.CreateReader())
				_serializer.Populate(reader, target);
		}

		internal static Type FindType(string name)
		{
			Type type = Type.GetType(name, false);
			if (type != null) return type;
			string plain = name.Split(',')[0].Trim();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(plain, false);
				if (type != null) return type;
			}
			// a type of an assembly that no code has touched yet (NGUI before the first widget)
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
				{
					type = Assembly.Load(reference).GetType(plain, false);
					if (type != null) return type;
				}
			}
			return null;
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			// Unlike Unity, the field's type is not checked: a dictionary or a class without
			// [Serializable] is read here too, though Unity's serializer skips such fields.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		sealed class FieldContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				HashSet<string> names = new HashSet<string>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (IsSerializedField(f) && names.Add(f.Name)) members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		// a reference to another asset: its Resources path (or null); a data object may also be written inline
		sealed class AssetReferenceConverter : JsonConverter
		{
			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				if (reader.TokenType == JsonToken.String && ((string)reader.Value).StartsWith("#") && (object)PrefabRoot != null)
					return Prefab.Find(PrefabRoot, ((string)reader.Value).Substring(1), objectType);
				if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
				if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
				{
					ScriptableObject so = (ScriptableObject)Activator.CreateInstance(objectType, true);
					serializer.Populate(reader, so);
					so.OnCreated();
					return so;
				}
				throw new JsonSerializationException("A reference to a " + objectType.Name + " is written as its Resources path.");
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		// {"keys": [{"time":0,"value":0,"inTangent":0,"outTangent":0}, ...]} or just the array of keys
		sealed class AnimationCurveConverter : JsonConverter
		{
			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(AnimationCurve);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				JToken token = JToken.Load(reader);
				JToken keys = token.Type == JTokenType.Object ? ((JObject)token)["keys"] : token;
				AnimationCurve curve = new AnimationCurve();
				if (keys != null && keys.Type == JTokenType.Array)
					curve.keys = keys.ToObject<Keyframe[]>(serializer);
				return curve;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
