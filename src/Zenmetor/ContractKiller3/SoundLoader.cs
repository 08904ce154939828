using UnityEngine;
using Zenmetor.SoundManager.Internals;
using System;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Sound loader used by the zenmetor logic framework's SoundManager. It can be used
	/// to translate sound asset paths to variant specific asset paths. 
	/// </summary>
	public class SoundLoader : IResourceLoader
	{
		private ResourceLoader _defaultLoader = new ResourceLoader();

		public UnityEngine.Object Load(string path)
		{
			return Load(path, null);
		}

		public UnityEngine.Object Load(string path, Type type)
		{
			// Any path containing this substring is treated as a sound configuration and remapped.
			// All other paths pass straight through to the default loader.
			if (path.Contains("Config.asset")) 
			{
				// translate asset paths for specific variants
				SoundManagerConfigurationData data = (SoundManagerConfigurationData)_defaultLoader.Load (path);
				// The loaded configuration is copied before remapping, so the edits below change
				// only this copy, not the asset returned by the default loader.
				data = UnityEngine.Object.Instantiate(data) as SoundManagerConfigurationData;

				string resourcePrefix = Env.props.SKU.Runtime.ResourcePrefix.ToLower ();
				if (resourcePrefix != null && resourcePrefix.Length > 0) 
				{
					// remap all the paths that don't have the resource prefix.
					foreach (SoundManagerConfigurationData.IDtoAssetPath item in data.Map) 
					{
						// An entry whose ID has no prefix takes the asset path of the entry with
						// the prefixed ID, if one exists. For example, with prefix "x", "hit"
						// takes the path of "xhit".
						if (!item.ID.StartsWith(resourcePrefix)) 
						{
							string remapID = resourcePrefix + item.ID;
							// This is a linear search per entry, so the remap costs quadratic time
							// in the map's size.
							SoundManagerConfigurationData.IDtoAssetPath remapItem = data.Map.Find (r => r.ID.Equals (remapID));
							if (remapItem != null) 
							{
								Debug.Log(item.AssetPath + "--->" + remapItem.AssetPath);
								item.AssetPath = remapItem.AssetPath;
							}
							else
							{
								Debug.Log(item.AssetPath + "===");
							}
						}
						else
						{
							Debug.Log(item.AssetPath + "<---");
						}
					}
				}

				return data;
			}

			return _defaultLoader.Load (path, type);
		}
	}
}
