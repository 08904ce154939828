namespace Analytics
{
	/// <summary>
	/// The ad networks whose ads the analytics report (the names are sent as they are).
	/// </summary>
	public enum AD_Partners
	{
		ADCOLONY
	}
}
