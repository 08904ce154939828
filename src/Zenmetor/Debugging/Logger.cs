namespace Zenmetor.Debugging
{
	/// <summary>
	/// The logger that ClanWars/Utils/FillMapAlgorithm.cs names in its `using Logger = ...` alias.
	/// Nothing in that file calls it, so it has no members.
	/// </summary>
	public static class Logger
	{
	}
}
