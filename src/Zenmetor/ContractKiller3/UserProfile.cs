/*
 * Fetches a player's profile asynchronously, by nickname or by user id, and hands an
 * IUserProfileData to a success callback or calls a failure callback. A nickname lookup asks for
 * at most one match and then continues as an id lookup with that player's id. An id lookup for the
 * local player skips the network and returns an object that reads live game state; other ids
 * request the attributes listed in UserProfileDataCGS.AttributeNames and parse them into a
 * UserProfileDataCGS.
 */
using System;
using System.Collections.Generic;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3
{
    public static class UserProfile
    {
        /// <summary>
        /// The same timeout value goes with both service requests.
        /// </summary>
        private const float TIMEOUT = 60f;
 
        public static void GetByNickname(string nickname, Action<IUserProfileData> onSuccess, Action onFail)
        {
            zenmetor.Gluon.Gluon.Instance.SearchForPlayers(PlayerCredentialType.Nickname,
                new List<string>() { nickname }, 1, delegate(SearchForPlayersMessage deleg)
                {
                    OnSearchForPlayerResponse(deleg, onSuccess, onFail);
                }, TIMEOUT);
        }

        public static void GetByUserId(string userId, Action<IUserProfileData> onSuccess, Action onFail)
        {
            // For the local player, onSuccess runs synchronously, before this method returns.
            if (userId == zenmetor.Gluon.Gluon.Instance.playerInfo.playerId)
            {
                onSuccess(GetLocal());
                return;
            }

            zenmetor.Gluon.Gluon.Instance.GetAttributesForPlayers(
                new List<string>() { userId }, UserProfileDataCGS.AttributeNames, delegate(GetAttributesForPlayersMessage deleg)
            {
                OnGetAttributesForPlayersResponse(deleg, onSuccess, onFail);
            }, TIMEOUT);
        }

        private static IUserProfileData GetLocal()
            { return new UserProfileDataLocal(); }

        private static void OnSearchForPlayerResponse(SearchForPlayersMessage message, Action<IUserProfileData> onSuccess, Action onFail)
        {
            // An Ok search result is expected to hold at least one player; only the first one is
            // used, because the search was limited to one result.
            if (message.response.status == PlayerCredentialValidationResult.Ok)
                GetByUserId(message.response.players[0].playerId, onSuccess, onFail);
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        private static void OnGetAttributesForPlayersResponse(GetAttributesForPlayersMessage message, Action<IUserProfileData> onSuccess, Action onFail)
        {
			if (message.response.status == PlayerAttributeRequestResult.Ok)
			{
                // The try block also covers onSuccess itself, so an exception thrown by the
                // caller's callback is logged and followed by onFail, even though onSuccess has
                // already started.
                try
                {
                    onSuccess(new UserProfileDataCGS(message.response.playerAndAttributesList[0].attributes));
                }
                catch (Exception e)
                {
                    Zenmetor.Crittercism.Crittercism.LogHandledException(e);
                    onFail();
                }
			}
			else
			{
                ProcessError(message.response.description);
                onFail();
			}
        }        

        private static void ProcessError(string errorString)
        {
        }

        /// <summary>
        /// A logger singleton named "UserProfile".
        /// </summary>
        public class Logger : LoggerSingleton<UserProfile.Logger>
        {
            public Logger()
            {
                SetLoggerName("UserProfile");
            }
        }
    }
}
