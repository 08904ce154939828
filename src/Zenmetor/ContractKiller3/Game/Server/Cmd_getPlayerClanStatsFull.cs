/*
 * Sends one playerId with the "getPlayerClanStatsFull" command and decodes a reply that repeats
 * the fields of Cmd_getPlayerClanStats.Response and adds equipment, upgrades, support drone, room
 * set and trap data. The two Response classes are separate types, so a handler written for one
 * cannot take the other.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_getPlayerClanStatsFull : Cmd
    {
        public Action<Cmd_getPlayerClanStatsFull.Response> OnResponse;

        public Cmd_getPlayerClanStatsFull(Cmd_getPlayerClanStatsFull.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "getPlayerClanStatsFull"; } }

            public class Parameters: Cmd.Parameters
            {
                public string playerId;
            }
        }

        public class Response: BaseResponse
        {
            public string clanName;

            public int clanLevel;

            public int level;

            public long vp;

            public bool banned;

            /// <summary>
            /// A List keeps the order of the ids and allows the same id to appear twice.
            /// </summary>
            public List<string> equippedWeaponIds;

            /// <summary>
            /// Keyed by string, and a Dictionary holds one UpgradesData per key.
            /// </summary>
            public Dictionary<string, UpgradesData> upgrades;

            public string equippedBaseUnitSet;

            public string equippedBody;

            public string baseRoomSet;

            public SupportDroneData64 supportDrone;

            public List<SupportDroneWeaponData64> equippedSupportDroneWeapons;

            public long personalContributionExp;

            /// <summary>
            /// Maps a string key to an int level, and reading a missing key through the indexer
            /// throws KeyNotFoundException, so TryGetValue suits keys that may be absent.
            /// </summary>
            public Dictionary<string, int> trapLevels;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_getPlayerClanStatsFull.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_getPlayerClanStatsFull.Response) response); }
    }
}
