using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// One tab of a TabControl: a click selects it. While selected, the `selected` object (if
	/// any) is shown and the `notSelected` one hidden.
	/// </summary>
	public class TabButton : MonoBehaviour
	{
		public GameObject selected;
		public GameObject notSelected;

		private bool _isSelected;

		internal TabControl control;

		public bool IsSelected
		{
			get { return _isSelected; }
		}

		public void SetSelected(bool value)
		{
			_isSelected = value;
			if (selected != null)
			{
				selected.SetActive(value);
			}
			if (notSelected != null)
			{
				notSelected.SetActive(!value);
			}
		}

		/// <summary>
		/// The click message of the UI.
		/// </summary>
		private void OnClick()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			TabControl owner = control != null ? control : NGUITools.FindInParents<TabControl>(gameObject);
			if (owner != null)
			{
				owner.OnButtonClicked(this);
			}
		}
	}
}
