/*
 * Wraps JSONCodec encoding and decoding. Failures are logged through
 * Crittercism.LogHandledException instead of thrown, after which Deserialize returns default(T)
 * and Serialize returns null.
 */
using Zenmetor.JSON;
using Zenmetor.Crittercism;

namespace Zenmetor.ContractKiller3
{
    public static class ZenmetorOnSerializer
    {
        public static T Deserialize<T>(string data)
        {
            // Null or empty input skips decoding and yields default(T) without logging anything.
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    var result = JSONCodec.Decode<T>(data, "Zenmetor.ContractKiller3.Game.Server.");
                    return result;
                }
                catch (System.Exception e)
                {
                    Crittercism.Crittercism.LogHandledException(e);
                }
            }

            return default(T);
        }

        public static string Serialize<T>(T t)
        {
            string data = null;
            try
            {
                data = JSONCodec.Encode(t, true);
            }
            catch (System.Exception e)
            {
                Crittercism.Crittercism.LogHandledException(e);
            }

            return data;
        }

    }
}
