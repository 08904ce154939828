using Zenmetor.JSON;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Buys a mystery box and opens it: the server draws the rewards, which the client gives as
    /// each one is revealed.
    /// </summary>
    public class Cmd_buyAndOpenMysteryBox : Cmd
    {
        public Action<Cmd_buyAndOpenMysteryBox.Response> OnResponse;

        public Cmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "buyAndOpenMysteryBox"; } }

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
            /// <summary>
            /// Store item ids of the rewards.
            /// </summary>
            public List<string> droppedItems;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_buyAndOpenMysteryBox.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_buyAndOpenMysteryBox.Response) response); }
    }
}
