namespace Zenmetor.ZenmetorAnalytic.Facebook
{
	/// <summary>
	/// What the player bragged about on Facebook, for the brag analytics event (GameAnalytics.SOC_FB_BRAG).
	/// </summary>
	public enum BragType
	{
		Pvp,
		Gun,
		LevelUp,
	}
}
