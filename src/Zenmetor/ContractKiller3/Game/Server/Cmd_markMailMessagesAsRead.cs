/*
 * Sends a list of mail ids, wrapped in a MailIdsContainer, with the "markMailMessagesAsRead"
 * command and passes the decoded string result to OnResponse. HandleDefaultResponse delivers a
 * locally built reply with result "OK", so a handler on that path sees success without any decoded
 * server answer.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_markMailMessagesAsRead : Cmd
    {
        public Action<Cmd_markMailMessagesAsRead.Response> OnResponse;

        public Cmd_markMailMessagesAsRead(Cmd_markMailMessagesAsRead.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "markMailMessagesAsRead"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// The ids sit in a nested container object rather than directly in Parameters, and
                /// neither a null container nor a null list is checked here.
                /// </summary>
                public Cmd_markMailMessagesAsRead.MailIdsContainer idContainer;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        public class MailIdsContainer
        {
            public List<string> ids;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_markMailMessagesAsRead.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_markMailMessagesAsRead.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_markMailMessagesAsRead.Response() { result = "OK" }); }
    }
}
