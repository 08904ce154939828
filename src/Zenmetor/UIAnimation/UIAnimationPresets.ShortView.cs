using Zenmetor.ContractKiller3;

namespace Zenmetor.UIAnimation
{
	public static partial class UIAnimationPresets
	{
		/// <summary>
		/// Counts the label to the value, in the short form (12.5K) or with all digits (12,500).
		/// </summary>
		public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float value, bool shortView)
		{
			if (shortView)
			{
				return SetCountAndAnimate(label, value, f => UIUtil.ToShortString(f));
			}
			return SetCountAndAnimate(label, value, f => ((long)f).ToString("n0"));
		}
	}
}
