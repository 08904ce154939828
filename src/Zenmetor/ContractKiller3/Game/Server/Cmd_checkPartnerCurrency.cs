using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Asks the server to grant the currency that partner offers (offer walls) have credited to the
    /// player. Only one check waits in the queue per uniqueness domain.
    /// </summary>
    public class Cmd_checkPartnerCurrency : Cmd, Services.IUniqueCommand
    {
        public Action<Cmd_checkPartnerCurrency.Response> OnResponse;

        public Cmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public object UniquenessDomain { get; set; }

        public bool IsTimeCritical { get; set; }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "checkPartnerCurrency"; } }

            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_checkPartnerCurrency.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_checkPartnerCurrency.Response) response); }
    }
}
