using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    // Class that deals with verisoning of the ClanState object - converting it between multiple, older reference versions.
    // The chain of conversions is specified by converting class.
    public static class ClanStateVersioning
    {
        public class Logger : LoggerSingleton< Logger >
        {
            public Logger()
            {
                SetLoggerName("GameStateVersioning");
            }
        }
        // Until 4.0.0 clan state wasn't consistent between the server and the client. The changes to the server were made later and to avoid invalid
        // states we need to assume that this version is unknown - and exactly in the same way treat it.
        public const string VERSION_INVALID = null;
        /// <summary>
        /// States with no version start the chain here; the 4.0.0 converter is the only step.
        /// </summary>
        public const string VERSION_UNKNOWN = "";
        public const string VERSION_4_0_0 = "4.0.0";// first consistent version of the client.

        /// <summary>
        /// Shared static value, so every caller sees the same one.
        /// </summary>
        public static string ClanStateVersion;

        // Conversions lits specifying the convertion chain.
        // fromVersion -> toVersion
        private static Dictionary<string, string> Conversions = new Dictionary<string, string>
        {
            { VERSION_UNKNOWN, VERSION_4_0_0 }
        };
        /// <summary>
        /// Keyed by the target version, not the source, so each converter brings a state up to its
        /// key.
        /// </summary>
        private static Dictionary<string, IClanStateVersionConverter> Converters = new Dictionary<string, IClanStateVersionConverter>
        {
            {VERSION_4_0_0, new ClanStateVersionConverter_4_0_0() }
            
        };

        /// <summary>
        /// Follows the chain until the version has no further step; a version not listed is taken
        /// as newest and left unchanged.
        /// </summary>
        public static ClanState ConvertToNewest(ClanState clanState, GameState gameState, IReference reference)
        {
            string version = clanState.version ?? VERSION_UNKNOWN;
            // A null version is treated as unknown, since it is not a valid dictionary key.
            while (Conversions.ContainsKey(version))
            {
                string toVersion = Conversions[version];
                clanState = Converters[toVersion].Convert(clanState, gameState, reference);
                version = toVersion;
            }
            clanState.version = version;
            return clanState;
        }
    }
}
