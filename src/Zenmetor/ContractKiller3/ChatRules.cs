/*
 * Assigns a player to one of a locale's global chat channels and recognises those channel names.
 * All settings come from the reference data through RefUtils. A per-locale channel count is tried
 * first, then a default count. The channel is picked from the player id's hash.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class ChatRules
    {
        private const string PAIRS_SEPARATOR = ";";
        private const string PAIR_SEPARATOR = "=";

        private const string NAME_PREFIX_PARAM = "global_chat_channel_name_prefix";
        private const string DEFAULT_CHANNELS_PARAM = "global_chat_default_channels_for_locale";
        private const string CHANNELS_PER_LOCALE_PARAM = "global_chat_channels_per_locale";

        public static string GetGlobalChatChannelName(IReference reference, string locale, string playerId)
        {
            int channelsCount = GetChannelsCountForLocale(reference, locale);            
            // Zero means the locale is not in the per-locale list, so the shared default count is
            // used.
            if (channelsCount == 0)
            {                
                channelsCount = GetDefaultChannelsCount(reference);
            }

            // The hash is made non-negative, reduced modulo the count and shifted by one, so ids
            // run from 1 to channelsCount; e.g. hash -7 with 3 channels gives 7 % 3 = 1, channel
            // 2.
            int channelId = 1 + (int)(Mathf.Abs((long)playerId.GetHashCode()) % channelsCount);

            return ConstructChannelName(reference, locale, channelId);
        }

        public static bool IsGlobalChatChannelName(IReference reference, string name)
        {
            // This is only a prefix test, so any name that begins with the configured prefix
            // matches.
            return (name.StartsWith(RefUtils.GetString(reference, NAME_PREFIX_PARAM)));
        }

        private static int GetChannelsCountForLocale(IReference reference, string locale)
        {            
            int localeChannels = 0;
            string perLocale = RefUtils.GetString(reference, CHANNELS_PER_LOCALE_PARAM);
            // The setting reads like "en=3;de=2". Empty entries are dropped, the first matching
            // locale wins, and an unlisted locale gives 0.
            string[] pairs = perLocale.Split(new []{PAIRS_SEPARATOR}, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                string[] parts = pair.Split(new[]{PAIR_SEPARATOR}, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == locale)
                {
                    localeChannels = int.Parse(parts[1]);
                    break;
                }
            }            

            return localeChannels;
        }

        private static int GetDefaultChannelsCount(IReference reference)
        {
            return RefUtils.GetInt(reference, DEFAULT_CHANNELS_PARAM);
        }

        private static string ConstructChannelName(IReference reference, string locale, int channelId)
        {
            string channelNamePrefix = RefUtils.GetString(reference, NAME_PREFIX_PARAM);
            // Builds "prefix_locale_id"; e.g. prefix p, locale en and id 2 give "p_en_2".
            return string.Format("{0}_{1}_{2}", channelNamePrefix, locale, channelId);
        }
    }
}
