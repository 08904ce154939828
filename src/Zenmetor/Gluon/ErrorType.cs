namespace zenmetor.Gluon
{
	/// <summary>
	/// Why the last log-in (or a server reply) failed: Gluon.loginError, NO_ERROR by default. After a failed
	/// social log-in the connection and server-state errors (SEND_ERROR, TIMEOUT, the edge balancer's and the
	/// server's states) keep the stored session; the others mean the stored credentials are bad.
	/// </summary>
	public enum ErrorType
	{
		NO_ERROR,
		SEND_ERROR,
		TIMEOUT,
		EMPTY_EDGELB_RESPONSE,
		UNKNOWN_EDGELB_RESPONSE,
		SERVER_MAINTENANCE,
		OUT_OF_SERVICE,
		UPDATE_REQUIRED,
		INVALID_REGION,
		EXCEPTION,
		NOT_LOGGED_IN,
		ALREADY_LOGGED_IN,
		INVALID_SESSION,
	}
}
