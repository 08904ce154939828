/*
 * Upgrades a saved GameState to the newest version by walking a chain of steps until the current
 * version has no next step. Conversions maps each version to the next one, and Converters maps
 * that next version to the converter that produces it, so each step looks up the target first and
 * then the converter. There are two separate chains: the live one ending at 5.0.2 and the mi5 one
 * ending at 1.1.0.mi5. A version that is not a key in Conversions, including the newest ones,
 * passes through unchanged.
 */
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    // Class that deals with verisoning of the GameState object - converting it between multiple, older reference versions.
    // The chain of conversions is specified by converting class.
    public static class GameStateVersioning
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                // The logger uses the same name as the clan state versioning logger.
                SetLoggerName("GameStateVersioning");
            }
        }
        // LIVE VERSIONING
        public const string VERSION_0_2_0 = "0.2.0";
        public const string VERSION_0_3_0 = "0.3.0";
        public const string VERSION_0_4_0 = "0.4.0";
        public const string VERSION_0_4_1 = "0.4.1";
        public const string VERSION_1_0_0 = "1.0.0";
        public const string VERSION_1_0_1 = "1.0.1";
        public const string VERSION_1_1_0 = "1.1.0";
        public const string VERSION_1_2_0 = "1.2.0";
        public const string VERSION_2_0_0 = "2.0.0";
        public const string VERSION_3_0_0 = "3.0.0";
        public const string VERSION_3_1_0 = "3.1.0";
        public const string VERSION_4_0_0 = "4.0.0";
        public const string VERSION_4_0_1 = "4.0.1";
        public const string VERSION_5_0_0 = "5.0.0";
        public const string VERSION_5_0_2 = "5.0.2";
        
        //MI5
        public const string VERSION_1_0_0_MI5 = "1.0.0.mi5";
        /// <summary>
        /// Both 1.0.0.mi5 and 1.0.1.mi5 step straight to 1.0.3.mi5, so their saves meet the same
        /// converter.
        /// </summary>
        public const string VERSION_1_0_1_MI5 = "1.0.1.mi5";
        public const string VERSION_1_0_3_MI5 = "1.0.3.mi5";
        public const string VERSION_1_1_0_MI5 = "1.1.0.mi5";


        // Conversions lits specifying the convertion chain.
        // fromVersion -> toVersion
        private static Dictionary<string, string> Conversions = new Dictionary<string, string>
        {
            // LIVE VERSIONS
            { VERSION_0_2_0, VERSION_0_3_0 },
            { VERSION_0_3_0, VERSION_0_4_0 },
            { VERSION_0_4_0, VERSION_0_4_1 },
            { VERSION_0_4_1, VERSION_1_0_0 },
            { VERSION_1_0_0, VERSION_1_0_1 },
            { VERSION_1_0_1, VERSION_1_1_0 },
            { VERSION_1_1_0, VERSION_1_2_0 },
            { VERSION_1_2_0, VERSION_2_0_0 },
            { VERSION_2_0_0, VERSION_3_0_0 },
            { VERSION_3_0_0, VERSION_3_1_0 },
            { VERSION_3_1_0, VERSION_4_0_0 },
            { VERSION_4_0_0, VERSION_4_0_1 },
            { VERSION_4_0_1, VERSION_5_0_0 },
            { VERSION_5_0_0, VERSION_5_0_2 },
            
            //MI5
            { VERSION_1_0_0_MI5, VERSION_1_0_3_MI5 },
            { VERSION_1_0_1_MI5, VERSION_1_0_3_MI5 },
            { VERSION_1_0_3_MI5, VERSION_1_1_0_MI5 },


        };
        /// <summary>
        /// Keyed by the version a step converts to, not from: the step out of 0.2.0 runs
        /// GameVersionConverter_0_3_0.
        /// </summary>
        private static Dictionary<string, IGameVersionConverter> Converters = new Dictionary<string, IGameVersionConverter>
        {
            // LIVE VERSIONS ONLY
            { VERSION_0_2_0, new GameVersionConverter_0_2_0() },
            { VERSION_0_3_0, new GameVersionConverter_0_3_0() },
            { VERSION_0_4_0, new GameVersionConverter_0_4_0() },
            { VERSION_0_4_1, new GameVersionConverter_0_4_1() },
            { VERSION_1_0_0, new GameVersionConverter_1_0_0() },
            { VERSION_1_0_1, new GameVersionConverter_1_0_1() },
            { VERSION_1_1_0, new GameVersionConverter_1_1_0() },
            { VERSION_1_2_0, new GameVersionConverter_1_2_0() },
            { VERSION_2_0_0, new GameVersionConverter_2_0_0() },
            { VERSION_3_0_0, new GameVersionConverter_3_0_0() },
            { VERSION_3_1_0, new GameVersionConverter_3_1_0() },
            { VERSION_4_0_0, new GameVersionConverter_4_0_0() },
            { VERSION_4_0_1, new GameVersionConverter_4_0_1() },
            { VERSION_5_0_0, new GameVersionConverter_5_0_0() },
            { VERSION_5_0_2, new GameVersionConverter_5_0_2() },

            //MI5
            { VERSION_1_0_3_MI5, new GameVersionConverter_1_0_3_MI5() },
            { VERSION_1_1_0_MI5, new GameVersionConverter_1_1_0_MI5() },
        };

        public static GameState ConvertToNewest(GameState gameState, IReference reference)
        {
            // The version must not be null, since Dictionary.ContainsKey throws on a null key.
            string version = gameState.version;
            while (Conversions.ContainsKey(version))
            {
                string toVersion = Conversions[version];
                // A converter may change gameState in place or return a different object, such as
                // a fresh initial state.
                GameState converted = Converters[toVersion].Convert(gameState, reference);
                // A save started over is a new state of its own (newest) version: the later steps
                // are not for it.
                version = converted == gameState || converted.version == null ? toVersion : converted.version;
                // Example: a 0.3.0 save whose tutorial is still in progress gets a new state from
                // the 0.4.0 step; if that new state carries its own version, the loop continues
                // from that version instead of from 0.4.0.
                gameState = converted;
            }
            // The version reached is written back even when no step ran.
            gameState.version = version;
            return gameState;
        }
    }
}
