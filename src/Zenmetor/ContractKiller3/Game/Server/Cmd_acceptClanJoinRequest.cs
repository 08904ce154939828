using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Accepts a player's request to join the clan. The server may refuse it: a player who left a clan
    /// lately can't join another one at once.
    /// </summary>
    public class Cmd_acceptClanJoinRequest : Cmd
    {
        public Action<Cmd_acceptClanJoinRequest.Response> OnResponse;

        public Cmd_acceptClanJoinRequest(Cmd_acceptClanJoinRequest.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "acceptClanJoinRequest"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// The player who asked to join.
                /// </summary>
                public string userId;
            }
        }

        /// <summary>
        /// Member names must match the server's strings.
        /// </summary>
        public enum Status
        {
            Success,
            AlreadyInClan,
            ClanIsFull,
            ClanWarNotEnded,
            LeaveTimeNotExpired,
        }

        public class Response: BaseResponse
        {
            public Status status;

            /// <summary>
            /// With LeaveTimeNotExpired: when the player left their last clan.
            /// </summary>
            public DateTime clanLeaveTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_acceptClanJoinRequest.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_acceptClanJoinRequest.Response) response); }
    }
}
