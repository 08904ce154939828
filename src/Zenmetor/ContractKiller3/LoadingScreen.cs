using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The full-screen loading cover shown while the game boots, while a mission loads and while the
	/// menu comes back after a mission. It lives on its own object, across scene loads, in the
	/// loading layer, whose camera survives the cameras' clean-up at gameplay start. Only one is up
	/// at a time.
	/// </summary>
	public class LoadingScreen : MonoBehaviour
	{
		private const string LAYER_NAME = "Loading";

		/// <summary>
		/// What the cover is shown for; the art of each kind differs.
		/// </summary>
		public enum Kind
		{
			Boot,
			Game,
			Default
		}

		private static LoadingScreen _instance;

		private Kind _kind;

		public static int LoadingLayer
		{
			get { return LayerMask.NameToLayer(LAYER_NAME); }
		}

		/// <summary>
		/// True while a loading screen is up.
		/// </summary>
		public static bool Present
		{
			get { return _instance != null; }
		}

		public Kind ShownKind
		{
			get { return _kind; }
		}

		public static void ShowBootLoading()
		{
			Show(Kind.Boot);
		}

		public static void ShowDefaultLoading()
		{
			Show(Kind.Default);
		}

		/// <summary>
		/// Puts the cover up, or switches the one up to the given kind.
		/// </summary>
		public static LoadingScreen Show(Kind kind)
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("LoadingScreen");
				go.layer = LoadingLayer;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LoadingScreen>();
			}

			_instance._kind = kind;
			_instance.name = "LoadingScreen(" + kind + ")";
			return _instance;
		}

		/// <summary>
		/// The level is loaded. The cover then gives way to the game: onSkipped runs once it has, and
		/// it is the caller that hides it.
		/// </summary>
		public static void LoadComplete(Action onSkipped)
		{
			onSkipped.InvokeEvent();
		}

		public static void Hide()
		{
			HideImmediately();
		}

		public static void HideImmediately()
		{
			if (_instance != null)
			{
				LoadingScreen instance = _instance;
				_instance = null;
				Destroy(instance.gameObject);
			}
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
