/// <summary>
/// The dynamic content pipeline's environment request. Its Result holds the environment state that
/// the pipeline's server gives the client: which outside services are on in this environment and
/// their keys. This build reaches no such server.
/// </summary>
public class DCPGetEnvironment
{
	public class EnvironmentState
	{
		public string envId;

		public bool crittercismEnabled;
		public string crittercismAppId;

		public bool zenmetorAdjustLive;
		public string zenmetorAdjustAppToken;
		public string zenmetorAdjustIapEventToken;
		public string zenmetorAdjustTutorialEventToken;

		/// <summary>
		/// "true" or "false"; analytics stay off when it is empty.
		/// </summary>
		public string zenmetorAnalyticEnabled;
		/// <summary>
		/// The name of an AWSRegion member.
		/// </summary>
		public string zenmetorAnalyticRegion;
		public string zenmetorAnalyticAccountId;
		public string zenmetorAnalyticIdentityPoolId;
		public string zenmetorAnalyticUnauthRoleArn;
		public string zenmetorAnalyticAuthRoleArn;
		public string zenmetorAnalyticStreamNamePROD;
		public string zenmetorAnalyticAppNamePROD;
		public string zenmetorAnalyticEnvPROD;
		public string zenmetorGeolocationURL;
	}

	public class Result
	{
		public EnvironmentState environmentState = new EnvironmentState();
	}
}
