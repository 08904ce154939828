using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// What the A/B testing resolved for this user: parameter names to values (among them the URLs
	/// of the super packs, under keys starting with "super_pack").
	/// </summary>
	public class ABTestingResolution
	{
		public ABTestingResolution(Dictionary<string, string> data)
		{
			Data = data;
		}

		public Dictionary<string, string> Data { get; private set; }
	}
}
