namespace Zenmetor.ContractKiller3{
	/// <summary>
	/// Interface for components that share tutorial HUD.
	/// </summary>
	public interface ITutorialHUDProvider{
		/// <summary>
		/// Gets the HUD.
		/// </summary>
		/// <value>The HUD.</value>
		TutorialHUD hud{ get; }
	}
}
