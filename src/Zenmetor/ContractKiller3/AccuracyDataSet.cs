namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// How a player weapon spreads and kicks in one view (from the hip or zoomed): the spread it
	/// starts at and may grow to, and the recoil of each shot with its limits and decay.
	/// </summary>
	public class AccuracyDataSet
	{
		public float dispersion;
		public float maxDispersion;
		public float dispersion_inc_by_shot;
		public float dispersion_inc_by_moving;
		public float dispersion_dec_per_sec;
		public float recoil_vertical;
		public float recoil_vertical_max;
		public float recoil_horizontal;
		public float recoil_horizontal_max;
		public float recoil_dec_per_sec;
	}
}
