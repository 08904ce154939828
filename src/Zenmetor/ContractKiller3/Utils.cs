using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shared helpers of the game: loading and placing prefabs, layers, the UI size, weapon timing
	/// and small conversions. The placing helpers are also extension methods
	/// (go.PlaceUnder(parent), "path".LoadAndInstantiate()).
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Height of the UI in local units whatever the device resolution (the NGUI UI root's
		/// height, as in UIUtil); only the width follows the aspect ratio.
		/// </summary>
		private const float UI_HEIGHT = 1280f;

		/// <summary>
		/// Longest name that GetLimitedName shows in full (the default longest nickname).
		/// </summary>
		private const int NAME_LENGTH_LIMIT = 14;

		private const string NAME_CUT_SUFFIX = "...";

		private static readonly char[] DefaultSeparators = new char[] { ',' };

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region Loading

		/// <summary>
		/// Loads an asset of the game's Resources. A missing asset, or an empty path, gives null.
		/// </summary>
		public static Object Load(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;

			return Resources.Load(path);
		}

		/// <summary>
		/// Loads the prefab at path and returns a new instance of it. A missing prefab is logged
		/// and gives null.
		/// </summary>
		public static GameObject LoadAndInstantiate(this string path)
		{
			Object prefab = Load(path);
			if (prefab == null)
			{
				Debug.LogWarning("Utils.LoadAndInstantiate: no prefab at '" + path + "'");
				return null;
			}

			return Instantiate(prefab);
		}

		public static GameObject Instantiate(Object prefab)
		{
			return Object.Instantiate(prefab) as GameObject;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		#endregion

		#region Hierarchy

		/// <summary>
		/// Makes go a child of parent. The object keeps its local position, rotation and scale, so
		/// a prefab sits under parent as it was authored, and values set before the call (or after
		/// it) are offsets from parent.
		/// </summary>
		public static void PlaceUnder(this GameObject go, Transform parent)
		{
			Transform t = go.transform;
			Vector3 localPosition = t.localPosition;
			Quaternion localRotation = t.localRotation;
			Vector3 localScale = t.localScale;

			t.parent = parent;

			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = localScale;
		}

		/// <summary>
		/// PlaceUnder, then gives go and all its children the layer of parent, so the camera that
		/// draws parent draws them too.
		/// </summary>
		public static void PlaceUnderAndApplyLayer(this GameObject go, Transform parent)
		{
			PlaceUnder(go, parent);
			SetObjectLayer(go, parent.gameObject.layer);
		}

		/// <summary>
		/// Sets the layer of go and of every object below it.
		/// </summary>
		public static void SetObjectLayer(GameObject go, int layer)
		{
			go.layer = layer;

			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				SetObjectLayer(t.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// The first object named name below parent, searched depth first at any depth; null when
		/// there is none. parent itself is not a match.
		/// </summary>
		public static Transform FindChildTransform(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
					return child;

				Transform found = FindChildTransform(child, name);
				if (found != null)
					return found;
			}

			return null;
		}

		#endregion

		#region Screen

		/// <summary>
		/// Width of the UI in local units: the fixed UI height times the screen's aspect ratio.
		/// </summary>
		public static float GetWidth()
		{
			return UI_HEIGHT * Screen.width / Screen.height;
		}

		/// <summary>
		/// Height of the UI in local units; the same on every device.
		/// </summary>
		public static float GetHeight()
		{
			return UI_HEIGHT;
		}

		/// <summary>
		/// The mean of the corners, e.g. the centre of a widget from its four world corners.
		/// </summary>
		public static Vector3 GetCenterOfCorners(Vector3[] corners)
		{
			Vector3 sum = Vector3.zero;
			for (int i = 0; i < corners.Length; i++)
			{
				sum += corners[i];
			}

			return sum / corners.Length;
		}

		public static bool ContainsNaN(Quaternion q)
		{
			return float.IsNaN(q.x) || float.IsNaN(q.y) || float.IsNaN(q.z) || float.IsNaN(q.w);
		}

		#endregion

		#region Values

		/// <summary>
		/// Seconds between two shots of a weapon that fires fireRate rounds per minute: 600 rpm
		/// gives 0.1 s.
		/// </summary>
		public static float GetShotInterval(float fireRate)
		{
			return 60f / fireRate;
		}

		public static long LongMax(long a, long b)
		{
			return a > b ? a : b;
		}

		public static long LongClamp(this long value, long min, long max)
		{
			if (value < min)
				return min;

			if (value > max)
				return max;

			return value;
		}

		/// <summary>
		/// Splits a comma separated list of ids ("pack_a, pack_b") into trimmed, non-empty ids. A
		/// null or empty text gives no ids.
		/// </summary>
		public static IEnumerable<string> DefaultSplit(string text)
		{
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(text))
				return result;

			foreach (string part in text.Split(DefaultSeparators, StringSplitOptions.RemoveEmptyEntries))
			{
				string id = part.Trim();
				if (id.Length > 0)
					result.Add(id);
			}

			return result;
		}

		/// <summary>
		/// A player name short enough for a name plate: a name longer than NAME_LENGTH_LIMIT is cut
		/// and ends with "...".
		/// </summary>
		public static string GetLimitedName(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Length <= NAME_LENGTH_LIMIT)
				return name;

			return name.Substring(0, NAME_LENGTH_LIMIT) + NAME_CUT_SUFFIX;
		}

		/// <summary>
		/// Converts the text of an XML attribute to T, reading numbers in the invariant culture and
		/// enums by name (any case). Throws when the text doesn't convert.
		/// </summary>
		public static T ChangeType<T>(string value)
		{
			Type type = typeof(T);
			if (type.IsEnum)
				return (T)Enum.Parse(type, value, true);

			return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC as a UTC date.
		/// </summary>
		public static DateTime UnixTimeStampToDateTime(long timestamp)
		{
			return UnixEpoch.AddSeconds(timestamp);
		}

		/// <summary>
		/// A server attribute may be stored LZ4-compressed: Base64 text of LZ4 blocks, each
		/// starting with the "ZV" block header. Such text is decompressed to UTF-8 text; any other
		/// text (a plain number, plain JSON) is returned as it is.
		/// </summary>
		public static string DecompressStringLZ4(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			byte[] bytes;
			try
			{
				bytes = Convert.FromBase64String(text);
			}
			catch (FormatException)
			{
				return text;
			}

			if (!global::Compression.LZ4Header.StartsWithZV(bytes, 0))
				return text;

			return Encoding.UTF8.GetString(global::Compression.LZ4Decoder.Decode(new MemoryStream(bytes)));
		}

		#endregion
	}
}
