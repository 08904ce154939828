/*
 * Trap record. Its per-level chances are read through GetChance, and its effect ids are resolved
 * to GameplayEffectRef records in CacheReference.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class TrapRef : EntityRef, ILocRef, IPackRef
	{
		public string lid_description;
		
		public string lid_description_for_enemy;
		
		public string storeBannerPrefab;
		
		public List<string> gameplayEffects;
		
		public List<float> chanceByLevel;
		
		public List<string> evolves;
		
		public int trapSlotId;
		
		public List<GameplayEffectRef> effects;
		
		public TrapRef() : base()
		{
		}
		
		public string lid { get; set; }

		public string pack_id { get; set; }

		/// <summary>
		/// level is 1-based. Levels out of range, and stored chances outside 0..1, give 0. For
		/// example, with chanceByLevel [0.2, 1.5], level 1 gives 0.2, level 2 gives 0 and level 3
		/// gives 0.
		/// </summary>
		public float GetChance(int level)
		{
			bool flag = level < 1 || level > this.chanceByLevel.Count;
			float result;
			if (flag)
			{
				result = 0f;
			}
			else
			{
				bool flag2 = !(this.chanceByLevel[level - 1] < 0f || this.chanceByLevel[level - 1] > 1f);
				if (flag2)
				{
					result = this.chanceByLevel[level - 1];
				}
				else
				{
					result = 0f;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds effects from scratch on each call. It does not call the base, so this method
		/// leaves reference as it was, and a null gameplayEffects list throws.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			this.effects = new List<GameplayEffectRef>();
			foreach (string effectId in this.gameplayEffects)
			{
				this.effects.Add(iReference.Get<GameplayEffectRef>(effectId));
			}
		}
	}
}
