/*
 * Sends the ann text with the "setClanMessageOfTheDay" command as a directive and passes the
 * decoded string result to OnResponse. HandleDefaultResponse instead delivers a local Response
 * with result "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_setClanMessageOfTheDay : Cmd
    {
        public Action<Cmd_setClanMessageOfTheDay.Response> OnResponse;

        public Cmd_setClanMessageOfTheDay(Cmd_setClanMessageOfTheDay.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "setClanMessageOfTheDay"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// This text is passed as given, with no check for null, empty or length here.
                /// </summary>
                public string ann;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_setClanMessageOfTheDay.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_setClanMessageOfTheDay.Response) response); }

        /// <summary>
        /// Creates a fresh Response on each call, so no two invocations hand the handler the same
        /// reply object.
        /// </summary>
        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_setClanMessageOfTheDay.Response() { result = "OK" }); }
    }
}
