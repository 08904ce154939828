/*
 * Sends index and size with the "getClanWarBatlleLog" command and decodes the JSON reply into a
 * status, a long maxSize and a list of log entries. HandleResponse then passes that reply to
 * OnResponse. The class defines no default reply of its own.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_getClanWarBatlleLog : Cmd
    {
        public Action<Cmd_getClanWarBatlleLog.Response> OnResponse;

        public Cmd_getClanWarBatlleLog(Cmd_getClanWarBatlleLog.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "getClanWarBatlleLog"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Neither index nor size is range-checked here, so zero or negative values go into
                /// the request unchanged.
                /// </summary>
                public int index;

                public int size;
            }
        }

        public class Response: BaseResponse
        {
            public Cmd_getClanWarBatlleLog.Status status;

            public long maxSize;

            public List<ClanWarBattleLogEntry> entries;
        }

        /// <summary>
        /// Members take implicit values by position, NOT_IN_CLAN 0 and NO_ERROR 1, so a Response
        /// constructed without a status holds NOT_IN_CLAN, not NO_ERROR.
        /// </summary>
        public enum Status
        {
            NOT_IN_CLAN,
            NO_ERROR,
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_getClanWarBatlleLog.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_getClanWarBatlleLog.Response) response); }
    }
}
