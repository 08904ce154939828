/*
 * Reports an equip action through the Cmd pipeline. The constructor places the item id and the
 * slot index in a Request and calls BuildRequest. Replies are decoded from JSON into a Response,
 * and OnResponse receives either that reply or the one HandleDefaultResponse builds.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server which item the player equipped in the inventory slot; the default reply
    /// is "OK".
    /// </summary>
    public class Cmd_equipItem : Cmd
    {
        /// <summary>
        /// Both handlers skip the call when this is null.
        /// </summary>
        public Action<Cmd_equipItem.Response> OnResponse;

        public Cmd_equipItem(Cmd_equipItem.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "equipItem"; } }

            public class Parameters: Cmd.Parameters
            {
                public string itemId;

                /// <summary>
                /// This is the index of the inventory slot the item went into; nothing here checks
                /// its range, so a negative value is sent unchanged.
                /// </summary>
                public int itemInventoryIndex;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_equipItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_equipItem.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_equipItem.Response() { result = "OK" }); }
    }
}
