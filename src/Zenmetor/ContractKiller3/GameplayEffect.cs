/*
 * Picks a configured gameplay effect's value for one level from its per-level list, once at
 * construction; level 5 with three values clamps to index 2.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayEffect
	{
		private readonly float _value;
		public GameplayEffect(GameplayEffectRef eff, int level)
		{
			conf = eff;
			lvl = level;
			if (conf.valuesByLevel.Count == 0)
			{
				return;
			}
			int num = Mathf.Min(lvl - 1, conf.valuesByLevel.Count - 1);
			_value = conf.valuesByLevel[num];
		}
		public GameplayEffectRef conf{ get; private set; }
		public int lvl { get; private set; }
    public float value
		{
			get
			{
				return _value;
			}
		}
	}
}
