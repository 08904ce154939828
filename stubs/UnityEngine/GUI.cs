// Part of the engine stand-in (UnityEngine): immediate-mode GUI. Nothing is drawn; controls return the value they were given.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin _skin;

		public static GUISkin skin
		{
			get
			{
				if (_skin == null) _skin = ScriptableObject.CreateInstance<GUISkin>();
				return _skin;
			}
			set { _skin = value; }
		}

		public static Color color { get; set; }
		/// <summary>
		/// This starts as false in this stub, unlike Unity, where GUI is enabled by default.
		/// </summary>
		public static bool enabled { get; set; }
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, Texture image) { }
		public static void Label(Rect position, string text) { }
		/// <summary>
		/// A button never reports a click and Toggle never changes its value here, unlike Unity,
		/// where both answer the user's input.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUILayout
	{
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}
