// Stand-in for the touch gesture library's pinch recogniser. This machine has no touch screen, so a pinch never
// starts; the events are kept for the game to subscribe to.
using System;
using UnityEngine;

public class PinchGesture : MonoBehaviour
{
	public Action started;
	public Action stopped;
	/// <summary>Called with the change of the pinch distance while a pinch is in progress.</summary>
	public Action<float> valueChanged;

	public bool isStarted { get; private set; }
}
