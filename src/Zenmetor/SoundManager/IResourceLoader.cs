using System;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// Loads the sound manager's assets (configurations and clips) by asset path.
	/// </summary>
	public interface IResourceLoader
	{
		UnityEngine.Object Load(string path);

		/// <summary>
		/// A null type loads the asset whatever its type.
		/// </summary>
		UnityEngine.Object Load(string path, Type type);
	}
}
