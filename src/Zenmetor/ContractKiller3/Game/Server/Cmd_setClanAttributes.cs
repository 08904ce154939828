/*
 * Sends a clan's description, minimum level, minimum VP and join type with the "setClanAttributes"
 * command as a directive. It passes the decoded string result, or a local result "OK", to
 * OnResponse.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_setClanAttributes : Cmd
    {
        public Action<Cmd_setClanAttributes.Response> OnResponse;

        public Cmd_setClanAttributes(Cmd_setClanAttributes.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "setClanAttributes"; } }

            public class Parameters: Cmd.Parameters
            {
                public string description;

                /// <summary>
                /// All four settings live in one Parameters object, and any field left unset keeps
                /// its default, such as 0 for minLevel or null for description.
                /// </summary>
                public int minLevel;

                public long minVP;

                /// <summary>
                /// Typed with the JoinType enum declared inside ClanState in the Model namespace.
                /// </summary>
                public ClanState.JoinType joinType;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_setClanAttributes.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_setClanAttributes.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_setClanAttributes.Response() { result = "OK" }); }
    }
}
