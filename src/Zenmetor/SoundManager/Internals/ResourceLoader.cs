/*
 * Loads a Unity object by its project asset path, first through Resources and, if that yields
 * null, from asset bundles. The type is passed only when one is given. For Resources, the path is
 * cut to the part after the first Resources folder, with the file's extension dropped.
 */
using System;
using System.Text;
using UnityEngine;
using Zenmetor.AssetBundles;


namespace Zenmetor.SoundManager.Internals
{
	public class ResourceLoader : IResourceLoader
	{
		private const char _separator = '/';
		private const char _extensionSepartor = '.';
		private const string _resourcesDir = "Resources";

		public ResourceLoader()
		{
		}
		
		public UnityEngine.Object Load(string path)
		{
			return this.Load(path, null);
		}

		public UnityEngine.Object Load(string path, Type type)
		{
			UnityEngine.Object result = LoadWithResources(path, type);
			if (result == null)
			{
	            result = LoadWithAssetBundles(path, type);			
			}
	
			return result;
		}
	
		private UnityEngine.Object LoadWithAssetBundles(string path, Type type)
		{
			UnityEngine.Object result = null;
			if (AssetBundles.AssetBundles.Contains(path))
			{
				if (type == null)
				{
		            result = AssetBundles.AssetBundles.Load(path);			
				}
				else
				{
		            result = AssetBundles.AssetBundles.Load(path, type);			
				}
			}
			return result;
		}
		
		private UnityEngine.Object LoadWithResources(string path, Type type)
		{
			UnityEngine.Object asset = null;
			if (type == null)
			{
	            asset = Resources.Load(GetResourcePathFromAssetPath(path));
			}
			else
			{
	            asset = Resources.Load(GetResourcePathFromAssetPath(path), type);
			}
			return asset;
		}

		/// Assets/Resources/folder/subfolder/file.ext -> folder/subfolder/file
        private string GetResourcePathFromAssetPath(string path)
        {
			string result = null;
			StringBuilder builder = null;

			string[] tokens = path.Split(_separator);
			string fileName = tokens[tokens.Length-1];
			for (int index = 0; index < tokens.Length-1; ++index) 
            {
				// Only the first directory named Resources starts the result, and later ones are
				// kept as plain folders, so A/Resources/x/Resources/y.z gives x/Resources/y. The
				// file name itself is never tested.
				if (tokens[index] == _resourcesDir && builder == null) 
                {
					builder = new StringBuilder();
				} 
				else if (builder != null) 
                {
					builder.Append(tokens[index]).Append(_separator);
				}
			}
			
			// With no Resources directory in the path, null is returned.
			if (builder != null) 
			{
				// Only the last dot counts, so a.b.ogg becomes a.b.
				int extensionIndex = fileName.LastIndexOf(_extensionSepartor);
				builder.Append(fileName.Substring(0, extensionIndex));

				result = builder.ToString();
			}

			return result;
        }
	}
}
