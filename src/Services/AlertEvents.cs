/*
 * Holds the parsed alert list together with the MD5 hex digest of the data it came from, both
 * starting empty.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class AlertEvents
    {
        public string md5;
        public List<MessagingAlertRef> alerts;
        public AlertEvents()
        {
            md5 = string.Empty;
            alerts = new List<MessagingAlertRef>();

        }
    }
}
