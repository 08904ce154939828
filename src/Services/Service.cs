namespace Services
{
	/// <summary>
	/// The base of every service that Env creates: Env calls StartUp once in creation order, Update every frame,
	/// OnApplicationPause when the application is paused or resumed, and ShutDown when the game quits.
	/// </summary>
	public abstract class Service
	{
		/// <summary>
		/// Running from StartUp to ShutDown, for the subclasses that call the base methods.
		/// </summary>
		public SrvState srvState { get; private set; }

		public virtual void StartUp()
		{
			srvState = SrvState.Running;
		}

		public virtual void Update()
		{
		}

		public virtual void OnApplicationPause(bool pause)
		{
		}

		public virtual void ShutDown()
		{
			srvState = SrvState.Stopped;
		}
	}
}
