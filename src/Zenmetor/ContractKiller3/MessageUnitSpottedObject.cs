/*
 * Send captures a UnityEngine.Object named unit and a GameObject, and SendAll's callback passes
 * both to OnUnitSpottedObject; the first need not be a Unit.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageUnitSpottedObject : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitSpottedObject(UnityEngine.Object unit, GameObject obj);
		}

		public void Send(UnityEngine.Object unit, GameObject obj)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitSpottedObject(unit, obj); });
		}
	}
}
