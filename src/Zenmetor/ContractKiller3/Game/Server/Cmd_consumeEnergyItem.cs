/*
 * Reports the use of one energy item through the Cmd pipeline. The constructor packs the chosen
 * CountableItemType into a Request and passes it to BuildRequest. Replies are decoded from JSON
 * into a Response, and OnResponse receives either that decoded reply or the Response that
 * HandleDefaultResponse builds itself.
 */
using Zenmetor.JSON;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the player used an energy item to refill energy; the default reply is
    /// "OK".
    /// </summary>
    public class Cmd_consumeEnergyItem : Cmd
    {
        public Action<Cmd_consumeEnergyItem.Response> OnResponse;

        /// <summary>
        /// BuildRequest runs inside the constructor, so args.type must be set before the command is
        /// constructed.
        /// </summary>
        public Cmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "consumeEnergyItem"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// The countable item used (ep or ef).
                /// </summary>
                public CountableItemType type;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_consumeEnergyItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_consumeEnergyItem.Response) response); }

        /// <summary>
        /// No server text is read here, yet the listener still gets a Response, so it need not tell
        /// the two paths apart.
        /// </summary>
        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_consumeEnergyItem.Response() { result = "OK" }); }
    }
}
