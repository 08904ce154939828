/*
 * Plain effect record: a type, values by level, text ids, a prefab, and whether the values are
 * relative.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class GameplayEffectRef : EntityRef
	{
		public GameplayEffectType type;
		public List<float> valuesByLevel;
		public string lid;
		public bool relative;
		public string prefab;
		public string lid_parameter;
		public string lid_hint;
		
		public GameplayEffectRef() : base()
		{
		}
	}
}
