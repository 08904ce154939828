/*
 * Serializable record linking an opponent id and a mail id with an optional challenge flag.
 * IsEmpty treats the record as unset when either id is null or empty.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class BragData
    {
        public string opponentId;
        public string mailId;
        public bool? challenge;

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(opponentId) || string.IsNullOrEmpty(mailId);
        }

        public void Reset()
        {
            opponentId = null;
            mailId = null;
            challenge = null;
        }
    }
}
