/*
 * Gathers name-value pairs from player or group attribute lists into one dictionary and reads them
 * back as typed values. Enum reads convert by type or by name, string reads LZ4-decompress the
 * stored text, and other types are decompressed and then JSON-decoded with a type-name prefix. A
 * failing read returns the caller's default.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
    public class AttributesParser
    {
        /// <summary>
        /// Keyed by attribute name; values are kept exactly as received.
        /// </summary>
        private readonly Dictionary<string, object> _attrs = new Dictionary<string, object>();

        public AttributesParser(IEnumerable<zenmetor.Gluon.PlayerAttribute> attrs)
        {
            foreach (var a in attrs)
            {
                if (a.value == null)
                    continue;

                // A repeated name makes Add throw, aborting construction; null values are skipped,
                // so reading that name returns the default.
                _attrs.Add(a.name, a.value);
            }
        }

        public AttributesParser(IEnumerable<zenmetor.Gluon.GroupAttribute> attrs)
        {
            foreach (var a in attrs)
            {
                if (a.value == null)
                    continue;

                _attrs.Add(a.name, a.value);
            }
        }

        public T GetAttribute<T>(string attrName, T defaultValue, bool asList)
        {
            // Reads through the string path, so the value is decompressed before JSON decoding
            // with asList; a missing or empty value gives the default, and this decode is outside
            // any try, so its exceptions reach the caller.
            var s = GetAttribute<string>(attrName, null);
            return (string.IsNullOrEmpty(s)) ? defaultValue : JSONCodec.Decode<T>(s, asList, "Zenmetor.ContractKiller3.Game.Server.");
        }

        public T GetAttribute<T>(string attrName, T defaultValue)
        {
            try
            {
                object attrValue;
                if (!_attrs.TryGetValue(attrName, out attrValue))
                    return defaultValue;

                var type = typeof (T);
                if (type.IsEnum)
                {
                    // A value already of the enum type is returned as is; otherwise its text is
                    // parsed by member name.
                    if (attrValue.GetType().Equals(type))
                        return (T) attrValue;

                    return (T) Enum.Parse(type, attrValue.ToString());
                }

                const string prefix = "Zenmetor.ContractKiller3.Game.Server.";

                // The double cast through object is needed to return a string as the generic T.
                if (type.Equals(typeof (string)))
                    return (T) (object) Utils.DecompressStringLZ4(attrValue.ToString());

                // Any exception in lookup, conversion, decompression or decoding falls to the
                // catch and the default.
                return JSONCodec.Decode<T>(Utils.DecompressStringLZ4(attrValue.ToString()), prefix);
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        public DateTime GetDateTimeAttribute(string attrName, DateTime defaultValue, bool milli = false)
        {
            // Missing names return the given default rather than the epoch.
            if (!_attrs.ContainsKey(attrName))
                return defaultValue;

            // long is neither enum nor string, so the value is decompressed and JSON-decoded; a
            // failed read gives 0, the epoch itself.
            long timeStamp = GetAttribute(attrName, (long) 0);
            if (milli)
            {
                // Unix epoch in UTC; a value of 1500 with milli set gives 1.5 seconds past it.
                DateTime dateTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
                return dateTime.AddMilliseconds(timeStamp);
            }
            // Without milli the value counts seconds: 90 gives 00:01:30 UTC on the epoch day.
            return DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc).AddSeconds(timeStamp);
        }
    }
}
