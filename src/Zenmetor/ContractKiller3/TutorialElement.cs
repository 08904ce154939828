using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a UI object that the tutorial can show, hide, unlock and point at. The type is set on
	/// the prefab, or at run time by widgets that change role (StoreBuyButton).
	/// </summary>
	public class TutorialElement : MonoBehaviour
	{
		public TutorialElements.ItemType ItemType;

		/// <summary>
		/// The sprite that blinks when the tutorial points at the element; the first sprite under
		/// the element when the prefab sets none.
		/// </summary>
		public UISprite Sprite;

		private void Awake()
		{
			if (Sprite == null)
				Sprite = GetComponentInChildren<UISprite>(true);
		}
	}
}
