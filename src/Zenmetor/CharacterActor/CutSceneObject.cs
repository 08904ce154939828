using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// A character that takes part in a global cutscene: the cutscene plays clips on it, hangs
	/// objects on its dummies, makes it shoot (through the callback its owner gives) and ends its part
	/// (through the end callback).
	/// </summary>
	public class CutSceneObject : MonoBehaviour, ICutSceneObject
	{
		Action<Vector3?> _onShot;
		Action _onEnd;
		readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
		readonly List<string> _playingSounds = new List<string>();

		public GlobalCutsceneSettings.CutSceneObjectSetting settings { get; set; }

		public string currentClip { get; private set; }

		public void Init(GlobalCutsceneSettings.CutSceneObjectSetting settings, Action<Vector3?> onShot, Action onEnd)
		{
			this.settings = settings;
			_onShot = onShot;
			_onEnd = onEnd;
		}

		public void Shot(Vector3? target)
		{
			if (_onShot != null)
				_onShot(target);
		}

		public void AddAnimation(AnimationClip clip)
		{
			if (clip != null)
				_clips[clip.name] = clip;
		}

		public void PlayAnimation(string clipName)
		{
			currentClip = clipName;
			Animation animationComponent = GetComponentInChildren<Animation>();
			if (animationComponent != null)
				animationComponent.Play(clipName);
		}

		public void PlaceObjectToDummy(GameObject obj, string dummyName, Vector3 offset)
		{
			Transform dummy = FindDummy(dummyName);
			Utils.PlaceUnder(obj, dummy);
			obj.transform.localPosition = offset;
		}

		/// <summary>
		/// Hides what hangs on the dummy; clearable objects are destroyed instead.
		/// </summary>
		public void HideAllUnderDummy(string dummyName, bool clearable)
		{
			Transform dummy = FindDummy(dummyName);
			var children = new List<Transform>();
			foreach (Transform child in dummy)
				children.Add(child);

			foreach (Transform child in children)
			{
				if (clearable)
					Destroy(child.gameObject);
				else
					child.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Lets go of what hangs on the dummy, leaving it where it is in the world.
		/// </summary>
		public void DropFromDummy(string dummyName)
		{
			Transform dummy = FindDummy(dummyName);
			var children = new List<Transform>();
			foreach (Transform child in dummy)
				children.Add(child);

			foreach (Transform child in children)
				child.parent = null;
		}

		public void PlaySoundOnDummy(string dummyName, string soundId)
		{
			Transform dummy = FindDummy(dummyName);
			var effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundId);
			if (effect != null)
			{
				effect.Play(dummy.position);
				_playingSounds.Add(soundId);
			}
		}

		public void EndCutScene()
		{
			currentClip = null;
			if (_onEnd != null)
				_onEnd();
		}

		public void ClearSounds()
		{
			_playingSounds.Clear();
		}

		/// <summary>
		/// A dummy that is not found is the object itself.
		/// </summary>
		Transform FindDummy(string dummyName)
		{
			Transform dummy = string.IsNullOrEmpty(dummyName) ? null : Utils.FindChildTransform(transform, dummyName);
			return dummy != null ? dummy : transform;
		}
	}
}
