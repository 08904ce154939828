namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The results of a gameplay as the objective reports them (Objective.Result).
	/// </summary>
	public static class GameplayResult
	{
		/// <summary>
		/// No result yet: the gameplay is still going.
		/// </summary>
		public const ObjectiveResult None = ObjectiveResult.None;
	}
}
