using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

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

		/// <summary>
		/// Starts a run on the server, as Play.StartMission starts a mission: the gameplay is flagged
		/// first, and the rules start the run with the server's answer (a new score from the first
		/// floor, or from the ticket's floor, whose price the ticket charges).
		/// </summary>
		public void StartMission(string missionId, TicketRef ticket)
		{
			Env.flags.Set(EnvFlags.GameplayRunning);
			string ticketId = ticket != null ? ticket.id : null;
			var cmd = new Cmd_startEndlessMission(new StartEndlessMissionCmdParams { missionID = missionId, ticketID = ticketId });
			cmd.OnResponse = response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);
				_rules.GetEndlessModeRules().StartMission(missionId, ticketId, response.rewards ?? new List<string>(),
					response.serverTime, response.endlessModeRewardIndex);
			};
			Env.cgs.Send(cmd);
		}
	}
}
