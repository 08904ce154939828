using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// Reads the configuration asset once, through the given loader. A missing asset is logged and
	/// leaves a configuration without sounds or pools.
	/// </summary>
	public class SoundManagerConfiguration : ISoundManagerConfiguration
	{
		private Dictionary<string, string> _assetPaths = new Dictionary<string, string>();
		private Dictionary<string, int> _sharedPools = new Dictionary<string, int>();
		private List<string> _sharedPoolIds = new List<string>();
		private GlobalDuckingSettings _ducking = new GlobalDuckingSettings();

		public SoundManagerConfiguration(string configPath, IResourceLoader resourceLoader)
		{
			SoundManagerConfigurationData data = resourceLoader.Load(configPath) as SoundManagerConfigurationData;
			if (data == null)
			{
				Debug.LogError("SoundManager: no configuration at " + configPath);
				return;
			}

			// A later entry for the same id replaces an earlier one.
			foreach (SoundManagerConfigurationData.IDtoAssetPath item in data.Map)
			{
				_assetPaths[item.ID] = item.AssetPath;
			}
			foreach (SoundManagerConfigurationData.SharedPool pool in data.SharedPools)
			{
				if (!_sharedPools.ContainsKey(pool.ID))
				{
					_sharedPoolIds.Add(pool.ID);
				}
				_sharedPools[pool.ID] = pool.Size;
			}
			if (data.Ducking != null)
			{
				_ducking = data.Ducking;
			}
		}

		public string GetConfigurationAssetPath(string id)
		{
			string path;
			return id != null && _assetPaths.TryGetValue(id, out path) ? path : null;
		}

		public GlobalDuckingSettings GetGlobalDuckingSettings()
		{
			return _ducking;
		}

		public string[] GetSharedPoolsList()
		{
			return _sharedPoolIds.ToArray();
		}

		public int GetSharedPoolSize(string poolId)
		{
			return _sharedPools[poolId];
		}
	}
}
