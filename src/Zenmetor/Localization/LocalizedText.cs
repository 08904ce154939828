using System;

namespace Zenmetor.Localization
{
	/// <summary>
	/// A text given by its id in the string tables, as a label keeps it on its prefab.
	/// </summary>
	[Serializable]
	public class LocalizedText
	{
		/// <summary>
		/// The id in the string tables, e.g. "LID_OK"; empty for no text.
		/// </summary>
		public string Id;
	}
}
