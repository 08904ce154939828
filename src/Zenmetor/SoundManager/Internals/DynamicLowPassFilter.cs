/*
 * Low-pass filter whose cutoff follows an AnimationCurve evaluated at the distance between the
 * source object and the first AudioListener found. Attach adds the Unity component and sets a
 * starting cutoff. While the source plays, the cutoff is evaluated again on every update-pump
 * tick, and pause or stop unsubscribes. Dispose destroys the component immediately and clears the
 * reference.
 */
using System;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class DynamicLowPassFilter : ISoundFilter
	{
		AudioLowPassFilter filter;
		AnimationCurve cutoffFrequency;
		float lowpassResonaceQ = 1;
		GameObject _sourceObject;
		Transform _sourceTransform;
		Transform _listenerTransform;

		public DynamicLowPassFilter(AnimationCurve frequency, float q)
		{
			cutoffFrequency = frequency;
			lowpassResonaceQ = q;
		}

		public void Attach(GameObject sourceObject)
		{
			_sourceObject = sourceObject;
			_sourceTransform = _sourceObject.transform;
			filter = sourceObject.AddComponent<AudioLowPassFilter>();
			// The cutoff is evaluated here so it is already set before the first play; Attach must
			// run before OnSourcePlay, since AnimateFrequency writes to this component.
			filter.cutoffFrequency = cutoffFrequency.Evaluate(GetDistanceToListener());
			filter.lowpassResonaceQ = lowpassResonaceQ;
		}

		float GetDistanceToListener()
		{
			// A listener, once found, is cached; without one the distance counts as 0 and the
			// search repeats on the next call.
			if(_listenerTransform == null)
			{
				AudioListener listener = UnityEngine.Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
				if(listener != null)
				{
					_listenerTransform = listener.gameObject.transform;
				}
				else
				{
					return 0;
				}
			}

			return Vector3.Distance(_sourceTransform.position, _listenerTransform.position);
		}

		void AnimateFrequency()
		{
			filter.cutoffFrequency = cutoffFrequency.Evaluate(GetDistanceToListener());
		}

		public void OnSourcePlay()
		{
			AnimateFrequency();
			UpdatePump.Instance.updateEvent.AddHandler(AnimateFrequency);
		}

		public void OnSourcePause()
		{
			UpdatePump.Instance.updateEvent.RemoveHandler(AnimateFrequency);
		}
		
		public void OnSourceStop()
		{
			UpdatePump.Instance.updateEvent.RemoveHandler(AnimateFrequency);
		}

		public void Dispose()
		{
			if (filter != null)
			{
				GameObject.DestroyImmediate(filter);
				filter = null;
			}
		}
	}
}
