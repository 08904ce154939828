/*
 * Patch content as two-level, string-keyed dictionaries of values; starts empty.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class ReferencePatch
	{
		public Dictionary<string, Dictionary<string, object>> content = new Dictionary<string, Dictionary<string, object>>();
	}
}
