// Part of the NGUI stand-in: a text field; keeps its text and settings (no keyboard).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default,
		NamePhonePad,
	}

	public enum Validation
	{
		None,
	}

	/// <summary>
	/// Checks one typed character: returns the character to insert, or '\0' to drop it.
	/// </summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	public OnValidate onValidate;

	/// <summary>
	/// Most characters that typing can put in; 0 for no limit.
	/// </summary>
	public int characterLimit = 0;

	/// <summary>
	/// What the field shows while it is empty.
	/// </summary>
	public string defaultText = "";

	[SerializeField] private string mValue = "";
	private bool _selected;

	/// <summary>
	/// The text; set as given (typing rules are not applied to code).
	/// </summary>
	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	/// <summary>
	/// Whether the field has the keyboard focus.
	/// </summary>
	public bool isSelected
	{
		get { return _selected; }
		set { _selected = value; }
	}
}
