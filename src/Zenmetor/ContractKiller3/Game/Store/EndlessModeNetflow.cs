using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Game.Store
{
	/// <summary>
	/// The endless mode's side of the server flow, made with the rules of each game state Play assigns.
	/// </summary>
	public class EndlessModeNetflow
	{
		private readonly PlayRules _rules;

		public EndlessModeNetflow(PlayRules rules)
		{
			_rules = rules;
		}
	}
}
