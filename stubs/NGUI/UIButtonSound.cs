// Part of the NGUI stand-in: the sound a button makes; there is no audio, so nothing is played.
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
	public enum ButtonSound
	{
		Click,
		Buy,
		Upgrade,
	}

	public ButtonSound type = ButtonSound.Click;

	/// <summary>
	/// Plays the sound of that kind (no audio here).
	/// </summary>
	public static void PlaySound(ButtonSound sound) { }
}
