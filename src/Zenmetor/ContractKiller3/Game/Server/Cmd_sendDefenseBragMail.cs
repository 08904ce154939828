/*
 * Sends a text and a Type with the "sendDefenseBragMail" command as a directive and passes the
 * decoded string result to OnResponse. HandleDefaultResponse instead passes a locally built result
 * "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_sendDefenseBragMail : Cmd
    {
        public Action<Cmd_sendDefenseBragMail.Response> OnResponse;

        public Cmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "sendDefenseBragMail"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// This text is not checked for null or length here.
                /// </summary>
                public string text;

                /// <summary>
                /// A Parameters object built without setting type carries DEFAULT, the enum's 0
                /// value.
                /// </summary>
                public Cmd_sendDefenseBragMail.Type type;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        /// <summary>
        /// Values follow declaration order, DEFAULT 0, CHALLENGE 1 and CLANWAR 2, so inserting a
        /// member shifts those after it.
        /// </summary>
        public enum Type
        {
            DEFAULT,
            CHALLENGE,
            CLANWAR,
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_sendDefenseBragMail.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_sendDefenseBragMail.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_sendDefenseBragMail.Response() { result = "OK" }); }
    }
}
