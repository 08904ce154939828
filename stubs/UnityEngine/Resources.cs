// Part of the engine stand-in (UnityEngine): Resources.Load reads <EngineHost.ResourcesPath>/<path>.<any extension>:
// a TextAsset from a text or bytes file, a ScriptableObject from a JSON file of its fields, a prefab from a .prefab
// file (Prefab.cs), a Material from a JSON file of its shader's name and its textures' sizes:
//   {"shader": "Name", "textures": {"Property": {"width": 64, "height": 64}}}
// Textures, sounds... don't exist here: loading one gives null.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		// files that stand for art the engine would import; they never load as text
		static readonly HashSet<string> ArtExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr", ".tif", ".tiff",
			".prefab", ".mat", ".shader", ".anim", ".controller", ".fbx", ".obj", ".unity", ".physicmaterial",
			".wav", ".mp3", ".ogg", ".aif", ".aiff", ".ttf", ".otf", ".meta"
		};

		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + EngineHost.ResourcesPath + "|" + path;
			Object cached;
			if (_loaded.TryGetValue(key, out cached) && cached != null) return cached;
			Object asset = LoadFromDisk(path, type);
			if (asset != null) _loaded[key] = asset;
			return asset;
		}

		/// <summary>Editor-only in the engine; a player finds nothing.</summary>
		public static T LoadAssetAtPath<T>(string assetPath) where T : Object
		{
			return null;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			return null;
		}

		/// <summary>
		/// Nothing is unloaded here, and the cache of loaded assets is kept; Unity frees assets
		/// that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		/// <summary>
		/// This only drops the asset from this class's cache, so the next Load reads the file
		/// again; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> pair in _loaded)
				if (ReferenceEquals(pair.Value, assetToUnload)) keys.Add(pair.Key);
			foreach (string key in keys) _loaded.Remove(key);
		}

		internal static void ResetState()
		{
			_loaded.Clear();
		}

		static Object LoadFromDisk(string path, Type type)
		{
			bool wantsScriptable = typeof(ScriptableObject).IsAssignableFrom(type);
			bool wantsText = type == typeof(TextAsset);
			bool untyped = type == typeof(Object);
			bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			bool wantsMaterial = type == typeof(Material);
			if (!wantsScriptable && !wantsText && !untyped && !wantsPrefab && !wantsMaterial) return null;

			List<string> files = FindFiles(path);
			if (files.Count == 0) return null;
			string name = Path.GetFileName(path.TrimEnd('/'));

			if (wantsPrefab || untyped)
			{
				foreach (string file in files)
				{
					if (!Path.GetExtension(file).Equals(".prefab", StringComparison.OrdinalIgnoreCase)) continue;
					GameObject prefab = Prefab.Load(File.ReadAllText(file), name);
					return type == typeof(GameObject) || untyped ? (Object)prefab : prefab.GetComponent(type);
				}
				if (wantsPrefab) return null;
			}

			if (wantsMaterial)
			{
				foreach (string file in files)
				{
					if (!Path.GetExtension(file).Equals(".json", StringComparison.OrdinalIgnoreCase)) continue;
					JObject fields = JObject.Parse(File.ReadAllText(file));
					Material material = new Material(Shader.Find((string)fields["shader"]));
					material.name = name;
					JObject textures = fields["textures"] as JObject;
					if (textures != null)
						foreach (JProperty texture in textures.Properties())
							material.SetTexture(texture.Name, new Texture2D((int)texture.Value["width"], (int)texture.Value["height"]));
					return material;
				}
				return null;
			}

			if (wantsScriptable || untyped)
			{
				foreach (string file in files)
				{
					string ext = Path.GetExtension(file);
					if (!ext.Equals(".json", StringComparison.OrdinalIgnoreCase) && !ext.Equals(".asset", StringComparison.OrdinalIgnoreCase)) continue;
					string json = File.ReadAllText(file);
					Type assetType = AssetJson.DeclaredType(json);
					if (assetType == null || !typeof(ScriptableObject).IsAssignableFrom(assetType) || !type.IsAssignableFrom(assetType))
						assetType = wantsScriptable ? type : null;
					if (assetType == null) continue;
					if (assetType.IsAbstract)
					{
						Debug.LogError("Resources.Load: " + file + " names abstract type " + assetType.FullName);
						return null;
					}
					ScriptableObject so = AssetJson.Load(assetType, json, file);
					so.name = name;
					return so;
				}
				if (wantsScriptable) return null;
			}

			foreach (string file in files)
			{
				if (ArtExtensions.Contains(Path.GetExtension(file))) continue;
				return new TextAsset(name, File.ReadAllBytes(file));
			}
			return null;
		}

		// <root>/<dir>/<name>.* (or <name> itself); exact case first, then any case
		static List<string> FindFiles(string path)
		{
			List<string> result = new List<string>();
			string relative = path.Replace('\\', '/').Trim('/');
			if (relative.Length == 0) return result;
			string full = Path.Combine(EngineHost.ResourcesPath, relative.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return result;
			string[] all = Directory.GetFiles(dir);
			Array.Sort(all, StringComparer.Ordinal);
			foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				foreach (string file in all)
				{
					string fileName = Path.GetFileName(file);
					if (string.Equals(Path.GetFileNameWithoutExtension(file), name, comparison) || string.Equals(fileName, name, comparison))
						result.Add(file);
				}
				if (result.Count > 0) break;
			}
			return result;
		}
	}
}
