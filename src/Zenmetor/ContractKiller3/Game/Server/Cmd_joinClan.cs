/*
 * Sends a clan name with the "joinClan" command and decodes the reply into a Status and a
 * ClanState from the Model namespace, which then goes to OnResponse. It uses the Exchange flow and
 * defines no default reply.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_joinClan : Cmd
    {
        public Action<Cmd_joinClan.Response> OnResponse;

        public Cmd_joinClan(Cmd_joinClan.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "joinClan"; } }

            public class Parameters: Cmd.Parameters
            {
                public string name;
            }
        }

        public class Response: BaseResponse
        {
            public ClanState state;

            public Cmd_joinClan.Status status;
        }

        /// <summary>
        /// CANNOT_ADD_MEMBER comes first, so it is the value 0 and the default of an unset status
        /// field. NO_ERROR is last at 7, and reordering the members shifts these numbers.
        /// </summary>
        public enum Status
        {
            CANNOT_ADD_MEMBER,
            GROUP_JOIN_REQUEST_ALREADY_EXISTS,
            VERIFY_EXCEPTION,
            GROUP_DOES_NOT_EXIST,
            HAVE_CLAN_ALREADY,
            CLANWAR_NOT_ENDED,
            LEAVE_TIME_NOT_EXPIRED,
            NO_ERROR,
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_joinClan.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_joinClan.Response) response); }
    }
}
