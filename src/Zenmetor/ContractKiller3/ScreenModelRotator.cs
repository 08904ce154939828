using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows a 3D model on a screen (the player's outfit on the landing screen) that the player turns
	/// by dragging across the rotator's area.
	/// </summary>
	public class ScreenModelRotator : MonoBehaviour
	{
		public Transform RotationPivot;
		public float DragRotateSpeed = 1.0f;

		private GameObject _model;

		/// <summary>
		/// Replaces the model by an instance of the prefab at path, in the pivot's layer.
		/// </summary>
		public void RefreshModel(string prefabPath)
		{
			if (_model != null)
			{
				Destroy(_model);
				_model = null;
			}

			_model = Utils.LoadAndInstantiate(prefabPath);
			if (_model != null)
			{
				_model.PlaceUnderAndApplyLayer(RotationPivot);
			}
		}

		public void ResetRotation()
		{
			RotationPivot.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// NGUI drag over the rotator's collider: a drag to the left turns the model to the left.
		/// </summary>
		private void OnDrag(Vector2 delta)
		{
			RotationPivot.Rotate(0f, -delta.x * DragRotateSpeed, 0f, Space.Self);
		}
	}
}
