namespace Analytics
{
	/// <summary>
	/// Why currency was spent outside a purchase of an item; the name is the event's name.
	/// </summary>
	public enum SINK_REASON
	{
		PVP_OPPONENT,
		PURCHASE_BY_CONVERT_SC,
		PURCHASE_BY_CONVERT_TC
	}
}
