/*
 * Logs chat screen openings and sent chat messages as social analytics events through one shared
 * routine that maps the chat type to a label.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class ChatAnalytics
    {
        public enum Type
        {
            Global,
            Guild,
        }

        
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.GameAnalytic.Chat");
            }
        }

        /// <summary>
        /// Each chat type's label; a Type value without an entry here would make the indexer in
        /// ProcessChatEvent throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, string> TypeStr = new Dictionary<Type, string>()
        {
            {Type.Global, "GLOBAL"},
            {Type.Guild, "GUILD"}
        };

        public void ChatScreenOpened(Type chatType)
        {
            ProcessChatEvent("CHAT_SCREEN_OPENED", chatType);
        }

        public void ChatMessageSent(Type chatType)
        {
            ProcessChatEvent("CHAT_SENT", chatType);
        }

        private void ProcessChatEvent(string eventName, Type chatType)
        {
            var customData = Env.gameAnalytics.MergeDataForSOCEvents(string.Empty, string.Empty);
            // The event name fills both the second field and the name; the level is the last
            // played mission's.
            Env.gameAnalytics.LogEvent("SOC", eventName, TypeStr[chatType], eventName, null,
                                       Analytics.Calculator.GetLastPlayedMissionLevel(),
                                       customData);
        }
    }
}
