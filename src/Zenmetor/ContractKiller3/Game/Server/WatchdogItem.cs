using System;
using System.Xml.Serialization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// This is the class which represents responsibilities for watching time for endless upgradables
	/// </summary>
	[Serializable]
	public class WatchdogItem
	{
		/// <summary>
		/// Id of endless upgradable to watch
		/// </summary>
		public string Id;
		/// <summary>
		/// Expiration time when endless time is ready
		/// </summary>
		public DateTime ExpirationTime;
		
		/// <summary>
		/// Formats the id and expiration time for logging.
		/// </summary>
		public override string ToString()
		{
			return string.Format("id = {0}, expirationTime = {1}", Id, ExpirationTime.ToString());
		}
	}
}
