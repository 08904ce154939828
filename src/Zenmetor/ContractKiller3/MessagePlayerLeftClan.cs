/*
 * Send captures a System DateTime leave time, and SendAll's callback passes it to OnPlayerLeftClan
 * on the subscriber cast to ISubscriber.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerLeftClan : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerLeftClan(DateTime clanLeaveTime);
		}

		public void Send(DateTime clanLeaveTime)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerLeftClan(clanLeaveTime); });
		}
	}
}
