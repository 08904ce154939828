using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The component that the engine calls: it starts Env, drives it every frame, passes pauses on and shuts it
	/// down when the application quits. It lives as long as the application.
	/// </summary>
	public partial class EnvComponent : MonoBehaviour
	{
		public static EnvComponent Instance { get; private set; }

		void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
			Env.StartUp();
		}

		void Update()
		{
			Env.Update();
			UpdatePlatform();
		}

		void OnApplicationPause(bool pause)
		{
			Env.OnApplicationPause(pause);
			if (!pause)
			{
				ResumePlatform();
			}
		}

		void OnApplicationQuit()
		{
			Env.ShutDown();
		}

		void OnDestroy()
		{
			DestroyPlatform();
		}

		public void QuitGame()
		{
			Application.Quit();
		}

		/// <summary>The platform's part (EnvComponent.*.cs): each frame, on resume and when the component goes.</summary>
		partial void UpdatePlatform();

		partial void ResumePlatform();

		partial void DestroyPlatform();
	}
}
