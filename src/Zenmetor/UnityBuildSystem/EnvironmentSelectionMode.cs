namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// Which server environment an online build starts from (GameProperties.GetStartupUrl).
	/// </summary>
	public enum EnvironmentSelectionMode
	{
		FOR_SUBMISSION,
		FOR_SUBMISSION_GOOGLE,
		FOR_SUBMISSION_AMAZON,
		FOR_DEV_CLIENT,
		FOR_EDITOR
	}
}
