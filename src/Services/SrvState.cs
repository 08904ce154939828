namespace Services
{
	/// <summary>
	/// The life of a Service: Running from StartUp to ShutDown.
	/// </summary>
	public enum SrvState
	{
		NotStarted,
		Running,
		Stopped,
	}
}
