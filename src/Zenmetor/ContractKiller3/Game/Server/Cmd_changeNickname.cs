using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Asks the server for a new nickname; the server checks that it is valid, free and paid for, and
    /// the client renames the player only on success.
    /// </summary>
    public class Cmd_changeNickname : Cmd
    {
        public Action<Cmd_changeNickname.Response> OnResponse;

        public Cmd_changeNickname(Cmd_changeNickname.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "changeNickname"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// The new nickname, UTF-8 in Base64.
                /// </summary>
                public string nickname;
            }
        }

        public class Response: BaseResponse
        {
            public Code result;

            /// <summary>
            /// Member names must match the server's strings.
            /// </summary>
            public enum Code
            {
                OK,
                INVALID_NICKNAME,
                PLAYER_ALREADY_EXISTS,
                NOT_ENOUGH_MONEY,
            }

            public static class Result
            {
                public const Code SUCCESS = Code.OK;
            }
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_changeNickname.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_changeNickname.Response) response); }
    }
}
