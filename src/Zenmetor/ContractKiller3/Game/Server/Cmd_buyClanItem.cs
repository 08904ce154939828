using Zenmetor.JSON;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Buys an item of the clan store for the clan's inventory; the client takes the currency and adds
    /// the item only on SUCCESS.
    /// </summary>
    public class Cmd_buyClanItem : Cmd
    {
        public Action<Cmd_buyClanItem.Response> OnResponse;

        public Cmd_buyClanItem(Cmd_buyClanItem.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "buyClanItem"; } }

            public class Parameters: Cmd.Parameters
            {
                public string itemId;

                public CountableItemType currencyType;

                public long currencyAmount;

                public bool withConversion;
            }
        }

        public class Response: BaseResponse
        {
            public Status status;

            /// <summary>
            /// Member names must match the server's strings.
            /// </summary>
            public enum Status
            {
                SUCCESS,
                NOT_IN_CLAN,
                CANT_ADD_ITEM,
            }
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_buyClanItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_buyClanItem.Response) response); }
    }
}
