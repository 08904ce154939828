// Part of the NGUI stand-in: a button's look per state (normal, hover, pressed, disabled); colours kept only.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	[SerializeField] private Color mDefaultColor = Color.white;

	private State _state = State.Normal;

	/// <summary>
	/// The colour in the Normal state.
	/// </summary>
	public Color defaultColor
	{
		get { return mDefaultColor; }
		set { mDefaultColor = value; }
	}

	public State state
	{
		get { return _state; }
		set { SetState(value, false); }
	}

	/// <summary>
	/// Switches to the state; instant skips the colour fade (there is none here).
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		_state = state;
	}
}
