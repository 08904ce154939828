using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The messages the server pushes to the player (a challenge, the clan's inventory or base
	/// changed...): the cloud client hands each to ProcessPush, and pushProcessed gives it to those who
	/// follow pushes by subject. The offline build gets none.
	/// </summary>
	public class ServerPushes : Service
	{
		public Action<ServerPushPacket> pushProcessed;

		public void ProcessPush(ServerPushPacket packet)
		{
			if (packet.subject == Consts.CHALLENGE_PUSH_SUBJECT)
			{
				Env.play.ProcessChallengePush(packet);
			}
			LangUtils.InvokeEvent(pushProcessed, packet);
		}
	}
}
