/*
 * Starts an endless mission for a mission id and a ticket id through GenericCmd under
 * "startEndlessMission". The reply returns reward names, the server time and a reward index. It is
 * sent as a Question flow, like the checkpoint and finish commands.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class StartEndlessMissionCmdParams : Cmd.Parameters
    {
		public string missionID;
		public string ticketID;
	}

	public class StartEndlessMissionCmdResponse : BaseResponse
	{
		/// <summary>
		/// Starts as null, so readers must handle null.
		/// </summary>
		public List<string>  rewards = null;
		
		public DateTime serverTime;
		public int endlessModeRewardIndex;
	}

	public class Cmd_startEndlessMission : GenericCmd<StartEndlessMissionCmdParams, StartEndlessMissionCmdResponse>
	{

		public Cmd_startEndlessMission(StartEndlessMissionCmdParams p) : base(p)
		{
		}

		#region implemented abstract members of Cmd

		public override string command { get { return "startEndlessMission"; } }

		protected override CmdFlow GetFlow ()
		{
			return CmdFlow.Question;
		}

		#endregion
	}
}
