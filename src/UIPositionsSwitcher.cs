using System;
using UnityEngine;

/// <summary>
/// Moves a set of objects between layouts kept on the prefab: layout n puts each object at its
/// n-th position (e.g. 0 for a plate without a sale badge, 1 with one).
/// </summary>
public class UIPositionsSwitcher : MonoBehaviour
{
	[Serializable]
	public class Item
	{
		public Transform target;
		public Vector3[] positions;
	}

	public Item[] items;

	public void SetPositionNumber(int number)
	{
		if (items == null)
		{
			return;
		}
		foreach (Item item in items)
		{
			if (item == null || item.target == null || item.positions == null)
			{
				continue;
			}
			if (number >= 0 && number < item.positions.Length)
			{
				item.target.localPosition = item.positions[number];
			}
		}
	}
}
