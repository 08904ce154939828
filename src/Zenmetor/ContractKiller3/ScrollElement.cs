/*
 * Toggles between two child objects to show an element's selected or unselected state.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ScrollElement : MonoBehaviour {
		public GameObject Selected;
		public GameObject Unselected;

		public void SetSelection(bool selected)
		{
			Selected.SetActive(selected);
			Unselected.SetActive(!selected);
		}
	}
}
