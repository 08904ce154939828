using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// The sound manager's configuration asset: the asset path of each sound id, the shared source
	/// pools and the ducking settings.
	/// </summary>
	public class SoundManagerConfigurationData : ScriptableObject
	{
		[Serializable]
		public class IDtoAssetPath
		{
			public string ID;
			public string AssetPath;
		}

		[Serializable]
		public class SharedPool
		{
			public string ID;
			public int Size = 1;
		}

		public List<IDtoAssetPath> Map = new List<IDtoAssetPath>();
		public List<SharedPool> SharedPools = new List<SharedPool>();
		public GlobalDuckingSettings Ducking = new GlobalDuckingSettings();
	}
}
