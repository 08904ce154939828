namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the gameplay HUD shows, sent with MessageHUDState.
	/// </summary>
	public enum HUDState
	{
		Normal,
		Zoomed,
		FinalSequence
	}
}
