using UnityEngine;

/// <summary>
/// The set of fonts that localized labels use (the game loads it from
/// "GUI/Common/Fonts/FontProvider" or takes the screens manager's). Labels keep a reference to it
/// and apply it when they show their text again; the stand-in draws no text, so it carries no
/// fonts here.
/// </summary>
public class FontProvider : ScriptableObject
{
}
