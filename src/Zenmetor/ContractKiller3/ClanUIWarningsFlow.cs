using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The dialogs of the clan screens: warnings when a clan operation can't be done, and the
    /// confirmations before changing a member. The text of each is the string "LID_" + the type's
    /// name; a confirmation's text takes the member's nickname as {0}.
    /// </summary>
    public static class ClanUIWarningsFlow
    {
        public enum WARNING_TYPES
        {
            CLANWAR_NOT_ENDED,
            YOU_HAVE_NO_CLAN_ALREADY,
            PLAYER_ALREADY_NOT_IN_CLAN,
            CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN,
            CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED,
            CANT_DECLINE_MEMBER_REQUEST,
            CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME,
            CANT_KICK_INVALID_ACCESS_LEVEL,
            LEADER_CANT_BE_KICKED,
            YOU_CANT_SEND_INVITE_TO_THIS_PLAYER,
            CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE,
            CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED,
            CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL,
            MAP_EQUIP_UNKNOWN_ERROR
        }

        public enum NOTIFICATION_TYPES
        {
            YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK,
            YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK,
            YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK,
            YOU_REALY_WANT_KICK_PLAYER_WITH_NICK
        }

        private const string TITLE_ID = "LID_WARNING";

        public static StandardDialog ShowWarningDialog(WARNING_TYPES type)
        {
            return ShowWarningDialog(type, (Action)null);
        }

        /// <summary>
        /// onClose runs when the player closes the warning.
        /// </summary>
        public static StandardDialog ShowWarningDialog(WARNING_TYPES type, Action onClose)
        {
            return StandardDialog.CreateOK(Strings.GetString(TITLE_ID), Strings.GetString(GetTextId(type)), onClose);
        }

        /// <summary>
        /// A warning whose text takes a value as {0}, such as the time left until a player may join.
        /// </summary>
        public static StandardDialog ShowWarningDialog(WARNING_TYPES type, string parameter)
        {
            return StandardDialog.CreateOK(Strings.GetString(TITLE_ID), Strings.GetStringFormat(GetTextId(type), parameter));
        }

        /// <summary>
        /// Asks to confirm a change of the member with the given nickname: onYes runs on yes, onNo
        /// on no.
        /// </summary>
        public static StandardDialog ShowNotificationDialog(NOTIFICATION_TYPES type, string nickname, Action onYes, Action onNo = null)
        {
            return StandardDialog.CreateYesNo(Strings.GetString(TITLE_ID), Strings.GetStringFormat("LID_" + type, nickname), onYes, onNo);
        }

        private static string GetTextId(WARNING_TYPES type)
        {
            return "LID_" + type;
        }
    }
}
