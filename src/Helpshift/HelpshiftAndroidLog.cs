/*
 * Maps the Android-style log levels v, d, i, w and e onto UnityEngine.Debug.Log with the level
 * name and tag as a prefix; for example, d("Net", "ok") logs "Debug::Net::ok". Each returns 0, and
 * the private constructor blocks instantiation.
 */
namespace Helpshift
{
		public class HelpshiftAndroidLog
		{
				private HelpshiftAndroidLog ()
				{
				}
	
				public static int v (string tag, string log)
				{
						UnityEngine.Debug.Log ("Verbose::" + tag + "::" + log);
						return 0;
				}
	
				public static int d (string tag, string log)
				{
						UnityEngine.Debug.Log ("Debug::" + tag + "::" + log);
						return 0;
				}
	
				public static int i (string tag, string log)
				{
						UnityEngine.Debug.Log ("Info::" + tag + "::" + log);
						return 0;
				}
	
				public static int w (string tag, string log)
				{
						UnityEngine.Debug.Log ("Warn::" + tag + "::" + log);
						return 0;
				}

				public static int e (string tag, string log)
				{
						UnityEngine.Debug.Log ("Error::" + tag + "::" + log);
						return 0;
				}
	
		}
}
