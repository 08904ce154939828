/*
 * Spawns one of two effect variants under this object according to graphics quality, and finishes
 * at once if neither can be used. The spawned effect's OnFinish then triggers this effect's
 * Finish.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class QualityDependentVisualEffect : VisualEffect
	{
		public VisualEffect LowQualityVisualEffect;
		public VisualEffect HiQualityVisualEffect;
		public GraphicsQuality.Quality HiQualityThreshold;

		protected override void Awake()
		{
			GameObject go = null;
			// If the low-quality choice applies but its effect is unset, the high-quality effect
			// is tried instead.
			if (Env.qualitySettings.Quality.IsBetterThanCurrent(HiQualityThreshold) && LowQualityVisualEffect != null)
			{
				go = Instantiate(LowQualityVisualEffect.gameObject) as GameObject;
			}
			else if (HiQualityVisualEffect != null)
			{
				go = Instantiate(HiQualityVisualEffect.gameObject) as GameObject;
			}
			if (go == null)
			{
				Finish();
				return;
			}
			Utils.PlaceUnder(go, transform);
			go.GetComponent<VisualEffect>().OnFinish += Finish;
		}
	}
}
