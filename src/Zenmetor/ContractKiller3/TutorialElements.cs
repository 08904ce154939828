using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial elements of the screen (or level HUD) the tutorial HUD belongs to. Elements are
	/// collected when the HUD activates and on OnTutorialElementsUpdate; hidden ones stay known, so
	/// they can be shown again.
	/// </summary>
	public class TutorialElements : MonoBehaviour, ITutorialEntity
	{
		public enum ItemType
		{
			ZoomButton,
			MedkitButton,
			GrenadeButton,
			CoverButton,
			RightButton,
			ForwardButton,
			KnifeButton,
			RocketButton,
			BombButton,
			ModelRotator,
			Equip,
			Upgrade,
			Craft,
			Info,
			SupportDrones,
			Collect,
			Stat,
			UpgradeBuy,
			PVPFind,
			PVPAttack,
			SCBuy,
			HCBuy,
			TCBuy,
			FCBuy,
		}

		private readonly List<TutorialElement> _elements = new List<TutorialElement>();

		#region ITutorialEntity

		public void Activate()
		{
			_elements.Clear();
			OnTutorialElementsUpdate();
		}

		/// <summary>
		/// Shows again everything the tutorial hid, so the screen is left as it was.
		/// </summary>
		public void Deactivate()
		{
			SetAllVisible(true);
			_elements.Clear();
		}

		#endregion

		/// <summary>
		/// Forgets destroyed elements and adds the active ones that appeared since the last call
		/// (widgets built after the screen opened, such as store buttons).
		/// </summary>
		public void OnTutorialElementsUpdate()
		{
			_elements.RemoveAll(element => element == null);
			foreach (TutorialElement element in FindObjectsOfType<TutorialElement>())
			{
				if (!_elements.Contains(element))
					_elements.Add(element);
			}
		}

		/// <summary>
		/// The first known element of the type, or null.
		/// </summary>
		public TutorialElement GetFirst(ItemType itemType)
		{
			OnTutorialElementsUpdate();
			return _elements.Find(element => element.ItemType == itemType);
		}

		public void SetVisible(ItemType itemType, bool visible)
		{
			OnTutorialElementsUpdate();
			foreach (TutorialElement element in _elements)
			{
				if (element.ItemType == itemType)
					element.gameObject.SetActive(visible);
			}
		}

		public void SetAllVisible(bool visible)
		{
			_elements.RemoveAll(element => element == null);
			foreach (TutorialElement element in _elements)
				element.gameObject.SetActive(visible);
		}

		/// <summary>
		/// Turns on the colliders of the elements of the type, after TutorialColliders.Disable
		/// turned every collider off.
		/// </summary>
		public void Unlock(ItemType itemType)
		{
			foreach (TutorialElement element in _elements)
			{
				if (element.ItemType != itemType)
					continue;

				foreach (Collider collider in element.GetComponentsInChildren<Collider>(true))
					collider.enabled = true;
			}
		}
	}
}
