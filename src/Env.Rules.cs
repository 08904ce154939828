using Zenmetor.ContractKiller3.Game.Server;

/// <summary>
/// The rules' part of Env: the store rules that every rules class sells through, and the services
/// of the player's weapons, the timed offers and the reference's timed overrides.
/// </summary>
public static partial class Env
{
	/// <summary>
	/// The vendors of the store (PlayRules adds itself and its trap rules when Play makes them).
	/// </summary>
	public static StoreRules store;

	public static Services.Player player;
	public static Services.Offers offers;
	public static Services.Overrides overrides;
}
