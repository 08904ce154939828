/*
 * Sends the parameterless "pushNotificationsButtonPressed" command as a directive and passes the
 * decoded string result to OnResponse. HandleDefaultResponse instead hands over a new Response
 * with result "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_pushNotificationsButtonPressed : Cmd
    {
        public Action<Cmd_pushNotificationsButtonPressed.Response> OnResponse;

        public Cmd_pushNotificationsButtonPressed(Cmd_pushNotificationsButtonPressed.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "pushNotificationsButtonPressed"; } }

            public class Parameters: Cmd.Parameters
            {
            }
        }

        /// <summary>
        /// result is a free string, and because the local default uses "OK", a handler comparing
        /// against "OK" treats both paths alike.
        /// </summary>
        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_pushNotificationsButtonPressed.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// This step is skipped entirely when OnResponse is null, so a command with no subscriber
        /// ends silently.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_pushNotificationsButtonPressed.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_pushNotificationsButtonPressed.Response() { result = "OK" }); }
    }
}
