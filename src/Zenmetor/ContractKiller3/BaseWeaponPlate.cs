using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the weapon cards: it knows its weapon type and shows that type's icon, the one entry
	/// of TypeIcons whose type matches (all others are hidden). Alone it serves as a type icon
	/// selector.
	/// </summary>
	public class BaseWeaponPlate : MonoBehaviour
	{
		[Serializable]
		public class TypeIcon
		{
			public WeaponType Type;
			public GameObject Icon;
		}

		public TypeIcon[] TypeIcons;

		public WeaponType WeaponType { get; private set; }

		public virtual void Init(WeaponType type)
		{
			WeaponType = type;

			if (TypeIcons == null)
			{
				return;
			}

			foreach (TypeIcon icon in TypeIcons)
			{
				if (icon != null && icon.Icon != null)
				{
					icon.Icon.SetActive(icon.Type == type);
				}
			}
		}
	}
}
