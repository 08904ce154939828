namespace Zenmetor.ContractKiller3{
	/// <summary>
	/// Interface implemented by all tutorial entities..
	/// </summary>
	public interface ITutorialEntity{
		/// <summary>
		/// Activate this entity. Usually it means some UI stuff is shown.
		/// </summary>
		void Activate();

		/// <summary>
		/// Deactivate this instance. Usually the opposite of Activate().
		/// </summary>
		void Deactivate();
	}
}
