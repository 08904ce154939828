using Zenmetor.JSON;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Buys a weapon upgrade, or speeds up one that runs on a timer. The client applies the upgrade
    /// only with the reply, at the server's time.
    /// </summary>
    public class Cmd_buyWeaponUpgrade : Cmd
    {
        public Action<Cmd_buyWeaponUpgrade.Response> OnResponse;

        public Cmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "buyWeaponUpgrade"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// The weapon.
                /// </summary>
                public string upgradableItemId;

                public string upgradeId;

                public string itemId;

                public CountableItemType currencyType;

                /// <summary>
                /// The price paid, after any conversion.
                /// </summary>
                public long currencyAmount;

                /// <summary>
                /// Whether the missing currency was bought with hc.
                /// </summary>
                public bool withConversion;
            }
        }

        public class Response: BaseResponse
        {
            public string result;

            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_buyWeaponUpgrade.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_buyWeaponUpgrade.Response) response); }
    }
}
