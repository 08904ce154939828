// Part of the engine stand-in (UnityEngine): audio objects keep their settings; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Settable in this stub; in Unity these four AudioClip values are read-only and come from
		/// the loaded audio data.
		/// </summary>
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; }
		public int frequency { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; }
		public static bool pause { get; set; }

		static AudioListener()
		{
			volume = 1f;
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public AudioLowPassFilter()
		{
			cutoffFrequency = 5000f;
			lowpassResonaceQ = 1f;
		}

		public float cutoffFrequency { get; set; }
		public float lowpassResonaceQ { get; set; }
	}

	public class AudioHighPassFilter : Behaviour
	{
		public AudioHighPassFilter()
		{
			cutoffFrequency = 5000f;
			highpassResonaceQ = 1f;
		}

		public float cutoffFrequency { get; set; }
		public float highpassResonaceQ { get; set; }
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}
}
