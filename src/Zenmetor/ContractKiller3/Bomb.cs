using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Bomb : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber
	{
		public bool Activated = false;
		public bool CanBeActivated = false;
		
		/// <summary>
		/// The mask is set up once per type, so the "Bomb" layer must exist when this class is
		/// first used.
		/// </summary>
		static int BOMB_MARK_MASK = 1 << LayerMask.NameToLayer("Bomb");
		RaycastHit _hitInfo = new RaycastHit();

		void Awake()
		{
			// Subscribes before disabling the object so that touches still arrive while the mark
			// is hidden.
			GameMessenger.Get<MessageTouch>().Subscribe(this);
			// ... by default bomb mark game object is disabled
			this.gameObject.SetActive(false);
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessageTouch>().Unsubscribe(this);	
		}

		public void OnTouch(MessageTouch.Type inputType, Vector2 screenPos)
		{
			if(inputType != MessageTouch.Type.Clicked)
				return;
			
			// A mark that cannot be activated yet, or is already activated, ignores taps.
			if(!CanBeActivated || Activated)
				return;
			
			// Raycast at the specified point and check whether bomb mark was hit or not
			Ray _ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
			// The ray only hits the bomb layer, and the hit collider must be this mark's own, so
			// taps on other marks do nothing here.
			if(Physics.Raycast(_ray, out _hitInfo, Mathf.Infinity, BOMB_MARK_MASK) && _hitInfo.collider == this.collider)
			{
				// Send a message that bomb planting was started ...
				GameMessenger.Get<MessageBombPlantingStarted>().Send();
			}
		}
	}
}
