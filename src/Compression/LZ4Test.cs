/*
 * Randomized round-trip check for LZ4Encoder and LZ4Decoder. It fills a buffer of random size with
 * random bytes, compresses it, decodes it and compares the result with the input. Results
 * accumulate in static counters and exceptionsLog, which nothing here resets, so they add up over
 * every run in the process. PerformTests repeats single tests until a time budget in milliseconds
 * is used up.
 */
using Zenmetor.Crittercism;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
namespace Compression
{
        public class LZ4Test
        {
            public static int testsPerformed = 0;
            public static int testsExceptioned = 0;
            public static int testsFailed = 0;

            public static int BLOCK_SIZE_MIN = 1000;
            public static int BLOCK_SIZE_MAX = 50000;
            public static string exceptionsLog = string.Empty;

            /// <summary>
            /// Elapsed time is checked only between tests, so the last test may run past maxTimeMs.
            /// A budget of 0 or less runs no test.
            /// </summary>
            private static void PerformTests(int maxTimeMs)
            {
                DateTime start = DateTime.Now;
                int curTimeMs = 0;

                while (curTimeMs < maxTimeMs)
                {
                    PerformTest();
                    curTimeMs = (int) (DateTime.Now - start).TotalMilliseconds;
                }
            }

            public static void PerformTest()
            {
                // The int overload of UnityEngine.Random.Range excludes its upper bound, so sizes
                // run from 1000 to 49999 and byte values from 0 to 254.
                var size = UnityEngine.Random.Range(BLOCK_SIZE_MIN, BLOCK_SIZE_MAX);
                var bytes = new byte[size];

                for (int i = 0; i < size; i++)
                {
                    bytes[i] = (byte) UnityEngine.Random.Range(0, 255);
                }

                try
                {
                    var outputStream = new MemoryStream();
                    LZ4Encoder.Compress(bytes, outputStream);

                    outputStream.Flush();

                    var outFileBytes = outputStream.ToArray();
                    var decompressed = LZ4Decoder.Decode(new MemoryStream(outFileBytes));

                    if (!bytes.SequenceEqual(decompressed))
                    {
                        testsFailed += 1;
                    }
                }
                catch (Exception e)
                {
                    Crittercism.LogHandledException(e);
                    exceptionsLog += e.Message + " | ";
                    testsExceptioned += 1;
                }

                // A test that threw counts in testsExceptioned rather than testsFailed, but it
                // still counts as performed.
                testsPerformed += 1;
            }
        }
}
