using Zenmetor.JSON;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the player bought a countable item (consumables, currency packs); the client has already taken the currency
    /// and added the item, so the default reply is "OK".
    /// </summary>
    public class Cmd_buyCountable : Cmd
    {
        public Action<Cmd_buyCountable.Response> OnResponse;

        public Cmd_buyCountable(Cmd_buyCountable.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "buyCountable"; } }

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
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_buyCountable.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_buyCountable.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_buyCountable.Response() { result = "OK" }); }
    }
}
