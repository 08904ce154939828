using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The arrow that points the player at a widget. One arrow per scene: the one placed in the
	/// scene, or a new hidden one made on first use.
	/// </summary>
	public class TutorialArrow : MonoBehaviour
	{
		private const string OBJECT_NAME = "TutorialArrow";

		private static TutorialArrow _instance;

		public static TutorialArrow Instance
		{
			get
			{
				if (_instance != null)
					return _instance;

				_instance = FindObjectOfType<TutorialArrow>();
				if (_instance == null)
				{
					_instance = new GameObject(OBJECT_NAME).AddComponent<TutorialArrow>();
					_instance.gameObject.SetActive(false);
				}
				return _instance;
			}
		}

		/// <summary>
		/// Points at the element's sprite, or at its own widget when it has no sprite.
		/// </summary>
		public void PointAt(TutorialElement element, UIWidget.Pivot pivot)
		{
			PointAt(element.Sprite != null ? element.Sprite : element.GetComponent<UIWidget>(), pivot);
		}

		/// <summary>
		/// Places the arrow on the widget's corner or side named by the pivot, turned so that it
		/// points from there at the widget.
		/// </summary>
		public void PointAt(UIWidget widget, UIWidget.Pivot pivot)
		{
			Vector3[] corners = widget.worldCorners;
			// NGUI corners: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
			Vector3 position;
			float angle;
			switch (pivot)
			{
				case UIWidget.Pivot.TopLeft: position = corners[1]; angle = 135f; break;
				case UIWidget.Pivot.Top: position = (corners[1] + corners[2]) * 0.5f; angle = 90f; break;
				case UIWidget.Pivot.TopRight: position = corners[2]; angle = 45f; break;
				case UIWidget.Pivot.Left: position = (corners[0] + corners[1]) * 0.5f; angle = 180f; break;
				case UIWidget.Pivot.Right: position = (corners[2] + corners[3]) * 0.5f; angle = 0f; break;
				case UIWidget.Pivot.BottomLeft: position = corners[0]; angle = 225f; break;
				case UIWidget.Pivot.Bottom: position = (corners[0] + corners[3]) * 0.5f; angle = 270f; break;
				case UIWidget.Pivot.BottomRight: position = corners[3]; angle = 315f; break;
				default: position = (corners[0] + corners[2]) * 0.5f; angle = 90f; break;
			}

			gameObject.SetActive(true);
			transform.position = position;
			// The arrow art points to the right; it is turned to point back at the widget.
			transform.localEulerAngles = new Vector3(0f, 0f, angle + 180f);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void Awake()
		{
			if (_instance == null)
				_instance = this;
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
