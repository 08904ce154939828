// Part of the engine stand-in (UnityEngine): small saved settings, kept in PlayerPrefs.json under the persistent data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		sealed class Store
		{
			public Dictionary<string, int> Ints = new Dictionary<string, int>();
			public Dictionary<string, float> Floats = new Dictionary<string, float>();
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
		}

		static readonly object _lock = new object();
		static Store _store;
		static string _storePath;

		public static void SetInt(string key, int value)
		{
			lock (_lock)
			{
				Store s = Load();
				Remove(s, key);
				s.Ints[key] = value;
				// Each Set, DeleteKey and DeleteAll writes the file at once here, while Unity
				// holds changes in memory and writes them on Save or when the application quits.
				Write();
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (_lock)
			{
				int value;
				return Load().Ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (_lock)
			{
				Store s = Load();
				Remove(s, key);
				s.Floats[key] = value;
				Write();
			}
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (_lock)
			{
				float value;
				return Load().Floats.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static void SetString(string key, string value)
		{
			lock (_lock)
			{
				Store s = Load();
				Remove(s, key);
				s.Strings[key] = value ?? string.Empty;
				Write();
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (_lock)
			{
				string value;
				return Load().Strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (_lock)
			{
				Store s = Load();
				return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (_lock)
			{
				if (Remove(Load(), key)) Write();
			}
		}

		public static void DeleteAll()
		{
			lock (_lock)
			{
				_store = new Store();
				_storePath = StorePath();
				Write();
			}
		}

		public static void Save()
		{
			lock (_lock)
			{
				Load();
				Write();
			}
		}

		// forget the loaded values: the next use reads the file of the current persistent data folder
		internal static void Unload()
		{
			lock (_lock)
			{
				_store = null;
				_storePath = null;
			}
		}

		static string StorePath()
		{
			return Path.Combine(EngineHost.PersistentDataPath, FileName);
		}

		static Store Load()
		{
			string path = StorePath();
			if (_store != null && _storePath == path) return _store;
			_storePath = path;
			_store = null;
			if (File.Exists(path))
			{
				try
				{
					_store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
				}
				catch (JsonException e)
				{
					Debug.LogWarning("PlayerPrefs: " + path + " is unreadable and starts empty (" + e.Message + ")");
				}
			}
			if (_store == null) _store = new Store();
			if (_store.Ints == null) _store.Ints = new Dictionary<string, int>();
			if (_store.Floats == null) _store.Floats = new Dictionary<string, float>();
			if (_store.Strings == null) _store.Strings = new Dictionary<string, string>();
			return _store;
		}

		static bool Remove(Store s, string key)
		{
			bool removed = s.Ints.Remove(key);
			removed |= s.Floats.Remove(key);
			removed |= s.Strings.Remove(key);
			return removed;
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_storePath));
			string temp = _storePath + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(_store, Formatting.Indented));
			File.Copy(temp, _storePath, true);
			File.Delete(temp);
		}
	}
}
