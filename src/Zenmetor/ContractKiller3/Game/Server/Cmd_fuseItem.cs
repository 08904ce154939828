/*
 * Packs the fuse parameters into a Request, registers it through BuildRequest, then decodes the
 * server's JSON into Response and passes it to OnResponse. HandleDefaultResponse instead delivers
 * a Response built locally with result "OK", so nothing is decoded on that path.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_fuseItem : Cmd
    {
        /// <summary>
        /// This is a public delegate field, so assigning to it replaces earlier handlers, and while
        /// it is null every reply is dropped without error.
        /// </summary>
        public Action<Cmd_fuseItem.Response> OnResponse;

        public Cmd_fuseItem(Cmd_fuseItem.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "fuseItem"; } }

            public class Parameters: Cmd.Parameters
            {
                public string itemId;

                public int itemInventoryIndex;

                /// <summary>
                /// This list is passed along as given, and a null or empty list is not checked
                /// here.
                /// </summary>
                public List<FuseItemData> items;

                public bool hc;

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
        { return JSONCodec.Decode<Cmd_fuseItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// A null response casts to null and reaches the handler as null, and any other type throws
        /// InvalidCastException.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_fuseItem.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_fuseItem.Response() { result = "OK" }); }
    }
}
