using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Collects the supply the base produced into the vault; the reply carries the new vault and
    /// supply values, which replace the client's.
    /// </summary>
    public class Cmd_collectSupply : Cmd
    {
        public Action<Cmd_collectSupply.Response> OnResponse;

        public Cmd_collectSupply(Cmd_collectSupply.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "collectSupply"; } }

            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            /// <summary>
            /// The vault (tc) after the collect.
            /// </summary>
            public long vaultResultValue;

            /// <summary>
            /// The supply left after the collect.
            /// </summary>
            public double supplyResultValue;

            public DateTime lastTimeOfCollectSupply;

            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_collectSupply.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_collectSupply.Response) response); }
    }
}
