/*
 * Reports the end of an endless mission and reads back a status, reward names and the server time,
 * all bound through GenericCmd to "finishEndlessMission". Unlike the checkpoint parameters, it
 * sends the mission outcome as a single MissionResult, which holds the win flag, the armor damage
 * and the consumable counts. The caller fills that object, for example through
 * MissionResult.ItemConsumed.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	//	{
	//		"command":"finishEndlessMission",
	//		"data": { 
	//			"currentFloor":0,
	// 			"additionalScore":0,
	// 			"result": {
	//				"win": 1,
	//				"previousScore": 100,
	//				"suffer": 100,
	//				"items": { 
	//						"Adrenaline": 10,
	//						"Grenade": 5
	//		        }
	//			}
	// 		},
	//		"userId":"qazwsx"
	//	}  
	//----------------------------------------------------------
	
	
	//----------------------------------------------------------
	//	Response
	//----------------------------------------------------------
	// { "status": "INVALID_SCORE", "result": "OK","message":""}
	//----------------------------------------------------------
	
    public class FinishEndlessMissionCmdParams : Cmd.Parameters
    {
		public int additionalScore = 0;
		public int currentFloor = 0;
		/// <summary>
		/// Has no initializer, so it is null unless the caller assigns a MissionResult.
		/// </summary>
		public MissionResult result;
	}

	public class FinishEndlessMissionCmdResponse : BaseResponse
	{
		// "status" : "INVALID_SCORE"
		// "rewards": [$reward_name]
		
		public Status status;
		/// <summary>
		/// Starts as null; readers must check it before iterating.
		/// </summary>
		public List<string>  rewards = null;
		
		public DateTime serverTime;
		
		/// <summary>
		/// Defined separately from the checkpoint status enum even though both have the same two
		/// members.
		/// </summary>
		public enum Status
		{
			OK,
			INVALID_SCORE
		}
	}

	public class Cmd_finishEndlessMission : GenericCmd<FinishEndlessMissionCmdParams, FinishEndlessMissionCmdResponse>
	{

		public Cmd_finishEndlessMission(FinishEndlessMissionCmdParams p) : base(p)
		{
		}

		#region implemented abstract members of Cmd

		public override string command { get { return "finishEndlessMission"; } }

		protected override CmdFlow GetFlow ()
		{
			return CmdFlow.Question;
		}

		#endregion
	}
}
