using System;
using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// The pipeline's hook to the game's analytics: the game sets OnAnalyticSender, and the pipeline
	/// reports its events through it (name, three subtypes, level, value, data).
	/// </summary>
	public static class DynamicContent
	{
		public static Action<string, string, string, string, int?, int?, Dictionary<string, string>> OnAnalyticSender;
	}
}
