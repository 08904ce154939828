/*
 * Send captures a Type, whose only value is Clicked, and a UnityEngine Vector2 screen position,
 * and SendAll's callback passes both to OnTouch.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageTouch : Message
	{
		public enum Type
		{
			Clicked
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnTouch(Type inputType, Vector2 screenPos);
		}

		public void Send(Type inputType, Vector2 screenPos)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTouch(inputType, screenPos); });
		}
	}
}
