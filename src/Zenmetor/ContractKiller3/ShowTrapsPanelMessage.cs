/*
 * Broadcasts a request to show the traps panel: Send hands the trap levels and the set of
 * deactivated traps to each subscriber through OnShowTrapsPanel.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class ShowTrapsPanelMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShowTrapsPanel(Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps);
		}

		public void Send(Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnShowTrapsPanel(trapsLevels, deactivatedTraps); });
		}
	}
}
