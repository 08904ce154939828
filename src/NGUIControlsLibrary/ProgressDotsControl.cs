using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// A row of dots under a scrolling list that shows where the list stands: Create makes the
	/// dots from the dot prefab, UpdateForProgress lights the one nearest to the scroll position.
	/// </summary>
	public class ProgressDotsControl : MonoBehaviour
	{
		public GameObject dotPrefab;
		/// <summary>
		/// Lays the dots out; without one they are put under this object.
		/// </summary>
		public UIGrid grid;

		private readonly List<ProgressDot> _dots = new List<ProgressDot>();

		public void Create(int count)
		{
			foreach (ProgressDot dot in _dots)
			{
				if (dot != null)
				{
					Destroy(dot.gameObject);
				}
			}
			_dots.Clear();

			Transform parent = grid != null ? grid.transform : transform;
			for (int i = 0; i < count && dotPrefab != null; i++)
			{
				GameObject dotObject = (GameObject)Instantiate(dotPrefab);
				dotObject.transform.parent = parent;
				dotObject.transform.localPosition = Vector3.zero;
				dotObject.transform.localScale = Vector3.one;
				dotObject.SetActive(true);
				ProgressDot dot = dotObject.GetComponent<ProgressDot>();
				if (dot != null)
				{
					_dots.Add(dot);
				}
			}
			if (grid != null)
			{
				grid.Reposition();
			}
			UpdateForProgress(0f);
		}

		/// <summary>
		/// Progress from 0 (first dot) to 1 (last dot).
		/// </summary>
		public void UpdateForProgress(float progress)
		{
			if (_dots.Count == 0)
			{
				return;
			}
			int currentIndex = Mathf.RoundToInt(Mathf.Clamp01(progress) * (_dots.Count - 1));
			for (int i = 0; i < _dots.Count; i++)
			{
				if (_dots[i] != null)
				{
					_dots[i].SetCurrent(i == currentIndex);
				}
			}
		}
	}
}
