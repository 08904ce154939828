/*
 * Places a parameter-arrow sprite under each child of ArrowsPositions, and highlights the one
 * whose position object has a given name by growing it while the others shrink. Awake builds the
 * arrows, so Select and ToggleArrows work only after it has run. In the editor the same positions
 * are drawn as yellow triangles.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UpgradesIcon : MonoBehaviour
	{
		private const string ARROW_RESOURCE_PATH = "GUI/Menu/Prefabs/ParameterArrow";

		private const float GIZMO_LINE_LENGTH = 0.14f;

		public Transform ArrowsPositions;

		public Vector3 Scale = Vector3.one;

		public Vector3 Offset = Vector3.zero;

		public float FROM_ORIGIN = 0.01f;

		private List<UISprite> _arrows;

		private int _unselectedArrowWidth;

		private int _unselectedArrowHeight;

		private float _unselectedArrowAlpha;

		public void Select(string name)
		{
			foreach (UISprite arrow in _arrows)
			{
				// The match is on the name of the arrow's parent, the position transform the arrow
				// was placed under in Awake.
				SetSelection(arrow, arrow.transform.parent.name == name);
			}
		}

		public void ToggleArrows(bool enabled)
		{
			_arrows.ForEach(delegate(UISprite s)
			{
				s.gameObject.SetActive(enabled);
			});
		}

		public void CorrectTransform()
		{
			transform.localScale = Scale;
			transform.localPosition = Offset;
		}

		/// <summary>
		/// With no ArrowsPositions the list stays empty, and Select and ToggleArrows then have no
		/// effect.
		/// </summary>
		private void Awake()
		{
			_arrows = new List<UISprite>(8);
			Object arrowPrefab = Utils.Load(ARROW_RESOURCE_PATH);
			if (ArrowsPositions != null)
			{
				foreach (Transform position in ArrowsPositions)
				{
					GameObject obj = Utils.Instantiate(arrowPrefab);
					Utils.PlaceUnder(obj, position);
					_arrows.Add(obj.GetComponent<UISprite>());
				}
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;
			if (ArrowsPositions != null)
			{
				foreach (Transform position in ArrowsPositions)
				{
					DrawGizmoArrow(position.position, position.localRotation.eulerAngles.z);
				}
			}
		}

		private void SetSelection(UISprite arrow, bool selected)
		{
			// Scales from the arrow's current x scale to 0.9 when selected or 0.3 otherwise; an
			// existing scale animation on the arrow is reused rather than a second one added.
			UIAnimationScaleAbsolute scale = NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(arrow.gameObject).Setup(arrow.transform.localScale.x, (!selected) ? 0.3f : 0.9f, 0f, 0.5f, Interpolators.EasingType.CircularOut);
			scale.ForcePlay();
		}

		/// <summary>
		/// Draws a triangle whose tip lies FROM_ORIGIN from origin in the direction of the angle,
		/// with two sides spreading 30 degrees either way. At angle 0 with the default FROM_ORIGIN
		/// the tip is 0.01 below origin and the far corners sit about 0.07 to each side and 0.12
		/// further down.
		/// </summary>
		private void DrawGizmoArrow(Vector3 origin, float angle)
		{
			Vector3 from = origin;
			from.x += FROM_ORIGIN * Mathf.Sin(angle * Mathf.Deg2Rad);
			from.y -= FROM_ORIGIN * Mathf.Cos(angle * Mathf.Deg2Rad);
			Vector3 right = from;
			right.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle + 30f) * Mathf.Deg2Rad);
			right.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle + 30f) * Mathf.Deg2Rad);
			Vector3 left = from;
			left.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle - 30f) * Mathf.Deg2Rad);
			left.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle - 30f) * Mathf.Deg2Rad);
			Gizmos.DrawLine(right, from);
			Gizmos.DrawLine(left, from);
			Gizmos.DrawLine(right, left);
		}
	}
}
