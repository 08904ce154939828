// Stand-in for the maker's full-screen movie plugin, Zenmetor.MoviePlayer. There is no video playback here: a movie
// ends as soon as it is asked to play. Only the calls that the game makes.
using System;

namespace Zenmetor.MoviePlayer
{
	public static class MoviePlayer
	{
		/// <summary>Plays the movie file from the app's data; onFinish runs when it ends (here at once).</summary>
		public static void PlayMovie(string fileName, bool skippable, Action onFinish)
		{
			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
