/*
 * Describes one checkpoint request in an endless mission and the reply to it, and ties both to the
 * "checkPointEndlessMission" command through GenericCmd. The caller fills the parameters with the
 * current floor, extra score, armor damage taken and how many of each consumable was used. The
 * reply carries an OK or INVALID_SCORE status, reward names, the server time and a reward index.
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
	//		"command":"checkPointEndlessMission",
	//		"data": { 
	// 			"currentFloor":0,
	// 			"additionalScore":0,
	// 			"armorSufferedDamage":100,
	// 			"usedConsumables": [
	//				{ "id": "Adrenaline", "count": 10 },
	//				{ "id": "Grenade", "count": 5 }
	//			]
	// 		},
	//		"userId":"qazwsx"
	//	}  
	//----------------------------------------------------------
	
	
	//----------------------------------------------------------
	//	Response
	//----------------------------------------------------------
	// { "status": "INVALID_SCORE", "result": "OK","message":""}
	//----------------------------------------------------------
	
    public class CheckPointEndlessMissionCmdParams : Cmd.Parameters
    {
		public int additionalScore = 0;
		public int currentFloor = 0;
		public float armorSufferedDamage = 0;
		/// <summary>
		/// Starts as an empty list, so callers can add entries without a null check; each entry
		/// pairs an item id with a count.
		/// </summary>
		public List<MissionResult.Consumable> usedConsumables = new List<MissionResult.Consumable>();
	}

	public class CheckPointEndlessMissionCmdResponse : BaseResponse
	{
		// "status" : "INVALID_SCORE"
		// "rewards": [$reward_name]
		
		public Status status;
		/// <summary>
		/// Starts as null, so readers must handle null whenever nothing assigns it.
		/// </summary>
		public List<string>  rewards = null;
		
		public DateTime serverTime;
		public int endlessModeRewardIndex;
		
		/// <summary>
		/// The members map to the "status" strings shown in the response sample, and OK is the
		/// default value.
		/// </summary>
		public enum Status
		{
			OK,
			INVALID_SCORE
		}
	}

	public class Cmd_checkPointEndlessMission : GenericCmd<CheckPointEndlessMissionCmdParams, CheckPointEndlessMissionCmdResponse>
	{

		public Cmd_checkPointEndlessMission(CheckPointEndlessMissionCmdParams p) : base(p)
		{
		}

		#region implemented abstract members of Cmd

		public override string command { get { return "checkPointEndlessMission"; } }

		protected override CmdFlow GetFlow ()
		{
			return CmdFlow.Question;
		}

		#endregion
	}
}
