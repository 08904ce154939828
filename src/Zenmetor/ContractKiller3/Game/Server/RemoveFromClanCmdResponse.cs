using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	// ------------------------------------- Request -----------------------------
	/* 
		{
		    "data" : {
		    	"userId": "qazwsx"
		    },
		    "command" : "removeUserFromClan",
		    "userID": "XPhbDreUFf8b"
		}
    */
	
	// ------------------------------------ Response -------------------------------
	/*
        {
           "status" : "InvalidAccessLevel",
           "result" : "ERROR" 
        }

        result: "ERROR",
		status: "Success", "InvalidAccessLevel", ...
	 */

	public class RemoveFromClanCmdResponse : BaseResponse
    {
        public Status status;
		/// <summary>
		/// When the player left, usable for a rejoin cooldown.
		/// </summary>
		public DateTime clanLeaveTime;

        public enum Status
        {
            Success,
			InvalidAccessLevel,
			CannotRemoveLeader,
			NoClan,
			/// <summary>
			/// The server refuses removal while a clan war is ongoing.
			/// </summary>
			ClanWarNotEnded
        }
	}
}
