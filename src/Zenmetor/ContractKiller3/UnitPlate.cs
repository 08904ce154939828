using System;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The HUD plate that follows one unit: its parts (e.g. the mark that the knife can reach the
	/// unit) are shown and hidden through MessageUnitPlatePart, and the plate goes away with
	/// MessageUnitPlateRemove.
	/// </summary>
	public class UnitPlate : MonoBehaviour, Message.ISubscriber, MessageUnitPlatePart.ISubscriber, MessageUnitPlateRemove.ISubscriber
	{
		/// <summary>
		/// The parts of a plate, one per throwable weapon that can reach the unit.
		/// </summary>
		public enum PlateType
		{
			Knife,
			Grenade,
			Rocket
		}

		[Serializable]
		public class Part
		{
			public PlateType Type;
			public GameObject Visual;
		}

		public Part[] Parts;

		private Unit _unit;

		public Unit Unit
		{
			get { return _unit; }
		}

		public void Init(Unit unit)
		{
			_unit = unit;
			foreach (PlateType type in Enum.GetValues(typeof(PlateType)))
			{
				SetPartVisible(type, false);
			}
		}

		public void OnUnitPlatePart(PlateType part, bool visible, Unit unit)
		{
			if (unit != null && unit == _unit)
			{
				SetPartVisible(part, visible);
			}
		}

		public void OnUnitPlateRemove(DestructibleActor actor)
		{
			if (actor != null && actor == _unit)
			{
				Destroy(gameObject);
			}
		}

		private void SetPartVisible(PlateType type, bool visible)
		{
			if (Parts == null)
			{
				return;
			}

			foreach (Part part in Parts)
			{
				if (part != null && part.Type == type && part.Visual != null)
				{
					part.Visual.SetActive(visible);
				}
			}
		}

		private void Awake()
		{
			GameMessenger.Get<MessageUnitPlatePart>().Subscribe(this);
			GameMessenger.Get<MessageUnitPlateRemove>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
