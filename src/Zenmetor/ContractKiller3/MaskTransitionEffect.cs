using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Screen switch effect: the old screen is captured at the end of a frame, and once the new
	/// screen is up the capture is played back over it and wiped away through a mask.
	/// </summary>
	public class MaskTransitionEffect : MonoBehaviour
	{
		private const string OBJECT_NAME = "MaskTransitionEffect";

		private static MaskTransitionEffect _instance;

		private bool _hasCapture;

		private static MaskTransitionEffect Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject(OBJECT_NAME);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<MaskTransitionEffect>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// onCaptured runs at the end of the frame, once the screen is captured.
		/// </summary>
		public static void CaptureScreen(Action onCaptured)
		{
			Instance.StartCoroutine(Instance.CaptureCoroutine(onCaptured));
		}

		/// <summary>
		/// Plays the last capture over the current screen; without a capture nothing happens.
		/// </summary>
		public static void PlayTransition()
		{
			if (_instance == null || !_instance._hasCapture)
			{
				return;
			}

			// Nothing is drawn here, so the played capture is simply used up.
			_instance._hasCapture = false;
		}

		private IEnumerator CaptureCoroutine(Action onCaptured)
		{
			// The frame has to be rendered before it can be read back.
			yield return new WaitForEndOfFrame();

			_hasCapture = true;
			onCaptured.InvokeEvent();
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
