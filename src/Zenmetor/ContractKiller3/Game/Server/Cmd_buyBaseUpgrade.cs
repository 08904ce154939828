using Zenmetor.JSON;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Buys a base upgrade, or speeds up one that runs on a timer. The client applies the upgrade only
    /// with the reply, at the server's time.
    /// </summary>
    public class Cmd_buyBaseUpgrade : Cmd
    {
        public Action<Cmd_buyBaseUpgrade.Response> OnResponse;

        public Cmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "buyBaseUpgrade"; } }

            public class Parameters: Cmd.Parameters
            {
                public string itemId;

                public CountableItemType currencyType;

                /// <summary>
                /// The price paid, after any conversion.
                /// </summary>
                public long currencyAmount;

                /// <summary>
                /// Whether the missing currency was bought with hc.
                /// </summary>
                public bool withConversion;
            }
        }

        public class Response: BaseResponse
        {
            public string result;

            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_buyBaseUpgrade.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_buyBaseUpgrade.Response) response); }
    }
}
