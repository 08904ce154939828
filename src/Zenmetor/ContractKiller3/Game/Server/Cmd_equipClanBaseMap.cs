using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Puts a map of the clan's inventory on the clan base; the reply carries the defenders of the
    /// map's positions.
    /// </summary>
    public class Cmd_equipClanBaseMap : Cmd
    {
        public Action<Cmd_equipClanBaseMap.Response> OnResponse;

        public Cmd_equipClanBaseMap(Cmd_equipClanBaseMap.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "equipClanBaseMap"; } }

            public class Parameters: Cmd.Parameters
            {
                public string itemId;
            }
        }

        public class Response: BaseResponse
        {
            public ClanWarRules.ErrorCode error;

            /// <summary>
            /// The defenders set up on the map, as ClanInventoryData keeps them.
            /// </summary>
            public Dictionary<string, string> mapDefendersSetups;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_equipClanBaseMap.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_equipClanBaseMap.Response) response); }
    }
}
