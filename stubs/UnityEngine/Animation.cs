// Part of the engine stand-in (UnityEngine): animation components. Nothing is animated: an animation "plays" and is over at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
			frameRate = 30f;
		}

		public float length { get; set; }
		public float frameRate { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			speed = 1f;
			weight = 1f;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; }
		public int layer { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();

		public Animation()
		{
			playAutomatically = true;
		}

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>Always false: animations end as soon as they start.</summary>
		public bool isPlaying
		{
			get { return false; }
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in _states)
					if (s.name == name) return s;
				return null;
			}
		}

		/// <summary>
		/// Plays nothing. Returns true when there is a default clip or any added clip; Unity's Play
		/// starts the clip, but here the animation is already over.
		/// </summary>
		public bool Play()
		{
			return clip != null || _states.Count > 0;
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation)
		{
			return this[animation] != null;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		/// <summary>
		/// CrossFade, Blend, Stop, Rewind and Sample have empty bodies here, whereas Unity's fade,
		/// blend, stop, rewind or sample the named states.
		/// </summary>
		public void CrossFade(string animation) { }
		public void CrossFade(string animation, float fadeLength) { }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { }
		/// <summary>
		/// Returns the existing state of that name, or null; Unity instead queues a new copy of the
		/// state and returns that copy.
		/// </summary>
		public AnimationState PlayQueued(string animation) { return this[animation]; }
		public AnimationState CrossFadeQueued(string animation) { return this[animation]; }
		public void Blend(string animation) { }
		public void Stop() { }
		public void Stop(string name) { }
		public void Rewind() { }
		public void Rewind(string name) { }
		public void Sample() { }

		public bool IsPlaying(string name)
		{
			return false;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			_states.Add(new AnimationState(newName, clip));
		}

		public void RemoveClip(string clipName)
		{
			_states.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			_states.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public int GetClipCount()
		{
			return _states.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public int tagHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool loop { get; internal set; }

		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
	}

	public struct AnimatorTransitionInfo
	{
		public int nameHash { get; internal set; }
		public int userNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }

		/// <summary>
		/// Always false here, whereas Unity compares the name with the current transition's.
		/// </summary>
		public bool IsName(string name) { return false; }
		public bool IsUserName(string name) { return false; }
	}

	/// <summary>Keeps its parameters; no state machine runs, so it never is in a transition.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

		public Animator()
		{
			speed = 1f;
			rootRotation = Quaternion.identity;
		}

		public float speed { get; set; }
		public bool applyRootMotion { get; set; }
		public Vector3 rootPosition { get; set; }
		public Quaternion rootRotation { get; set; }
		public bool isMatchingTarget { get { return false; } }
		/// <summary>
		/// Fixed at one layer here; Unity reports the controller's own layer count.
		/// </summary>
		public int layerCount { get { return 1; } }

		/// <summary>The engine's hash of a name: CRC-32 of its UTF-8 bytes.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { _floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return _floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { _ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return _ints.TryGetValue(id, out v) ? v : 0; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { _bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		/// <summary>
		/// A trigger shares the bool table, so GetBool sees it and it stays set until ResetTrigger.
		/// In Unity a transition consumes the trigger, but no transition runs here.
		/// </summary>
		public void SetTrigger(int id) { _bools[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { _bools[id] = false; }

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		/// <summary>
		/// Returns a zeroed struct whatever the layer, so normalizedTime and length are 0 and loop
		/// is false; Unity describes the state that is playing.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return new AnimatorTransitionInfo();
		}

		/// <summary>
		/// Play, CrossFade, Update, Rebind and the target-matching calls do nothing here; in Unity
		/// they change or advance the state machine.
		/// </summary>
		public void Play(string stateName) { }
		public void Play(int stateNameHash) { }
		public void Play(string stateName, int layer) { }
		public void Play(string stateName, int layer, float normalizedTime) { }
		public void CrossFade(string stateName, float transitionDuration) { }
		public void CrossFade(string stateName, float transitionDuration, int layer) { }
		public void Update(float deltaTime) { }
		public void Rebind() { }
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime) { }
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }
		public void InterruptMatchTarget() { }
	}

	public enum AvatarTarget
	{
		Root = 0,
		Body = 1,
		LeftFoot = 2,
		RightFoot = 3,
		LeftHand = 4,
		RightHand = 5
	}

	public struct MatchTargetWeightMask
	{
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}

		public Vector3 positionXYZWeight { get; set; }
		public float rotationWeight { get; set; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	/// <summary>Keys with hermite interpolation between them; held at the end values outside.</summary>
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null) this.keys = keys;
		}

		/// <summary>
		/// Stored but not used by Evaluate, which holds the end values; in Unity, Loop and PingPong
		/// repeat the curve outside its keys.
		/// </summary>
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys.Clear();
				if (value != null) _keys.AddRange(value);
				_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length
		{
			get { return _keys.Count; }
		}

		public Keyframe this[int index]
		{
			get { return _keys[index]; }
		}

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < _keys.Count && _keys[index].time < key.time) index++;
			if (index < _keys.Count && _keys[index].time == key.time) return -1;
			_keys.Insert(index, key);
			return index;
		}

		public int MoveKey(int index, Keyframe key)
		{
			_keys.RemoveAt(index);
			return AddKey(key);
		}

		public void RemoveKey(int index)
		{
			_keys.RemoveAt(index);
		}

		public float Evaluate(float time)
		{
			int count = _keys.Count;
			if (count == 0) return 0f;
			if (count == 1 || time <= _keys[0].time) return _keys[0].value;
			if (time >= _keys[count - 1].time) return _keys[count - 1].value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe k0 = _keys[i - 1];
			Keyframe k1 = _keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
