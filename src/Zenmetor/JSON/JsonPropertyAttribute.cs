using System;

namespace Zenmetor.JSON
{
	/// <summary>
	/// Gives a field the key it has in the JSON that JSONCodec reads and writes, e.g. the short
	/// keys of the clan war replays ("flog", "aState").
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonPropertyAttribute : Attribute
	{
		public JsonPropertyAttribute(string propertyName)
		{
			this.propertyName = propertyName;
		}

		public string propertyName { get; private set; }
	}
}
