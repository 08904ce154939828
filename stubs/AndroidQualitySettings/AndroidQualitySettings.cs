// Stand-in for the Android quality-settings plugin (global AndroidQualitySettings), which rates the device's
// hardware in tiers 0 (weakest) to 5 (strongest) from its GPU and memory. This machine is not in the plugin's device
// table, so its tier is unknown (-1), unless the environment variable GAME_DEVICE_TIER gives one. Only the calls that
// the game makes.
public static class AndroidQualitySettings
{
	public static class Quality
	{
		public static int Tier
		{
			get
			{
				int tier;
				return int.TryParse(System.Environment.GetEnvironmentVariable("GAME_DEVICE_TIER"), out tier) ? tier : -1;
			}
		}
	}
}
