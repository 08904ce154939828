// Part of the NGUI stand-in: the base of tweens, which move a value from `from` to `to` over `duration` on the frame loop.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// How the tween's progress is eased.
	/// </summary>
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	/// <summary>
	/// The tween whose onFinished list is running.
	/// </summary>
	public static UITweener current;

	public Method method = Method.Linear;

	/// <summary>
	/// Seconds to wait after Play before moving.
	/// </summary>
	public float delay = 0f;

	/// <summary>
	/// Seconds from start to end.
	/// </summary>
	public float duration = 1f;

	/// <summary>
	/// Run when the tween reaches its end (the `to` end forwards, the `from` end in reverse).
	/// </summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float _factor;
	private float _direction = 1f;
	private float _delayLeft;

	/// <summary>
	/// Progress from 0 (from) to 1 (to), before easing.
	/// </summary>
	public float tweenFactor
	{
		get { return _factor; }
		set { _factor = Mathf.Clamp01(value); }
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>
	/// Runs the tween forwards or backwards from where it is, after the delay.
	/// </summary>
	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		_delayLeft = delay;
		enabled = true;
	}

	/// <summary>
	/// Puts the tween back at the start of its current direction and applies that value.
	/// </summary>
	public void ResetToBeginning()
	{
		_factor = _direction > 0f ? 0f : 1f;
		_delayLeft = delay;
		Sample(_factor, false);
	}

	/// <summary>
	/// Applies the value at progress factor (eased by method).
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Ease(Mathf.Clamp01(factor)), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f)
			{
				return;
			}
			delta = -_delayLeft;
			_delayLeft = 0f;
		}

		_factor += (duration > 0f ? delta / duration : 1f) * _direction;
		bool finished = _direction > 0f ? _factor >= 1f : _factor <= 0f;
		_factor = Mathf.Clamp01(_factor);
		Sample(_factor, finished);

		if (finished)
		{
			enabled = false;
			UITweener previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>
	/// The tween of type T on go (added when missing), restarted forwards from 0 with that duration.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.duration = duration;
		comp._factor = 0f;
		comp._direction = 1f;
		comp._delayLeft = comp.delay;
		comp.enabled = true;
		return comp;
	}

	private float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn:
				return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
			case Method.EaseOut:
				return Mathf.Sin(f * Mathf.PI * 0.5f);
			case Method.EaseInOut:
				return 0.5f - 0.5f * Mathf.Cos(f * Mathf.PI);
			default:
				return f;
		}
	}
}
