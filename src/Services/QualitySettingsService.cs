/*
 * Creates the graphics quality settings object from a prefab at startup and keeps it alive across
 * scene loads. Other code reads its current quality, for example to decide on runtime analytics.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Object = UnityEngine.Object;
using Zenmetor.Plugins.ASocial;

namespace Services
{
	/// <summary>
	/// Качество графики
	/// </summary>
	public class QualitySettingsService : Service
	{
		public GraphicsQuality Quality { get; private set; }

		#region Service
		
		public override void StartUp()
		{
			base.StartUp();

			Quality = Utils.LoadAndInstantiate("Utils/Prefabs/QualitySettings").GetComponent<GraphicsQuality>();
			Object.DontDestroyOnLoad(Quality);
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}
		#endregion Service
	}
}
