/*
 * Sends a message text with the "sendClanPushNotification" command and decodes the reply into a
 * Status plus two times, which then go to OnResponse. It uses the Exchange flow and has no default
 * reply.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_sendClanPushNotification : Cmd
    {
        public Action<Cmd_sendClanPushNotification.Response> OnResponse;

        public Cmd_sendClanPushNotification(Cmd_sendClanPushNotification.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "sendClanPushNotification"; } }

            public class Parameters: Cmd.Parameters
            {
                public string message;
            }
        }

        public class Response: BaseResponse
        {
            public Cmd_sendClanPushNotification.Status status;

            /// <summary>
            /// Both times arrive in one reply, so their difference uses one clock: a serverTime of
            /// 10:05 and a lastPushNotificationTime of 10:00 give five minutes since the last push.
            /// </summary>
            public System.DateTime serverTime;

            public System.DateTime lastPushNotificationTime;
        }

        /// <summary>
        /// NOT_IN_CLAN is 0 and so the default for an unset status, while NO_ERROR is 3.
        /// </summary>
        public enum Status
        {
            NOT_IN_CLAN,
            MESSAGE_IS_NOT_VALID,
            YOU_CANT_SEND_MESSAGE_NOW,
            NO_ERROR,
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_sendClanPushNotification.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_sendClanPushNotification.Response) response); }
    }
}
