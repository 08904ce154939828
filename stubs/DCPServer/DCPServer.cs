// Stand-in for the server of the maker's dynamic content pipeline (DCP), which tells a client about its environment:
// which outside services (analytics, crash reporting, attribution) are on there, and their ids. That server can't be
// reached here: the answer is read from the settings file that ships with this stand-in (environment.json: analytics
// and crash reporting on, placeholder ids). Only the requests that the game makes.
using System.IO;

namespace Zenmetor.DynamicContentPipeline
{
	public static class DCPServer
	{
		/// <summary>Answers the environment request (the game's DCPGetEnvironment): its result as JSON text.</summary>
		public static string GetEnvironment()
		{
			using (Stream stream = typeof(DCPServer).Assembly.GetManifestResourceStream("environment.json"))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
