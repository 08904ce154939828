/*
 * Entity record listing a set of body part prefab names as strings.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class BodyPartsSetRef : EntityRef
	{
        public List<string> parts_prefabs;
	}
}
