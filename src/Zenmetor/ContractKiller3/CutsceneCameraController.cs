/*
 * Moves the gameplay camera between normal player control and a cutscene dummy. SetDummyCamera
 * saves the camera's parent, pose and both fields of view, stops its animation and player control,
 * and attaches it to the dummy; SetStandardCamera puts all of it back. Init must run first to
 * cache the camera controller, and SetCameraDummy before SetDummyCamera for the camera to attach.
 * While attached, Update recomputes the field of view every frame from the FOV dummy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CutsceneCameraController : MonoBehaviour
	{
		private enum TypeCameraControl
		{
			Standard,
			FromDummy
		}

		/// <summary>
		/// Starts as Standard, the enum's default, so SetStandardCamera does nothing until
		/// SetDummyCamera has saved the values it restores.
		/// </summary>
		private TypeCameraControl  _typeOfView;
		private PlayerCameraController _cameraController;
		private Transform _cameraDummy;
		private Transform _cameraFOVDummy;

		//	Remember prev camera settings
		private float	  _prevCameraFOVDummy;
		private float	  _prevFPCameraFOVDummy;
		private Transform _prevCameraParent;
		private Vector3	  _prevCameraPosition;
		private Quaternion _prevCameraRotation;

		public void Init()
		{
			_cameraController = GameplayController.PlayerController.PlayerCameraController;
		}

		public void SetCameraDummy(Transform dummy, Transform fovDummy)
		{	
			_cameraDummy = dummy;
			_cameraFOVDummy = fovDummy;
		}

		public void SetStandardCamera(bool withMotion)
		{
			if (_typeOfView != TypeCameraControl.Standard)
			{
				_typeOfView = TypeCameraControl.Standard;
				GameplayController.PlayerController.PlayerCameraController.SetControl(withMotion);

				_cameraController.Camera.transform.parent = _prevCameraParent;
				_cameraController.Camera.transform.position = _prevCameraPosition;
				_cameraController.Camera.transform.rotation = _prevCameraRotation;
				_cameraController.Camera.fieldOfView = _prevCameraFOVDummy;
				GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView = _prevFPCameraFOVDummy;

				//	turn animation on camera
				_cameraController.Camera.animation.enabled = true;
			}
		}

		public void SetDummyCamera()
		{			
			// Remember previous camera state, turn off animation
			if (_typeOfView != TypeCameraControl.FromDummy)
			{
				_cameraController.SetControl(false);
				_cameraController.Camera.animation.Stop();
				_cameraController.Camera.animation.enabled = false;
				_prevCameraParent = _cameraController.Camera.transform.parent;
				_prevCameraPosition = _cameraController.Camera.transform.position;
				_prevCameraRotation = _cameraController.Camera.transform.rotation;
				_prevCameraFOVDummy = _cameraController.Camera.fieldOfView;
				_prevFPCameraFOVDummy = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView;
				// Clearing the parent keeps the camera's world pose, so without a dummy it stays
				// where it was.
				_cameraController.Camera.transform.parent = null;
				_typeOfView = TypeCameraControl.FromDummy;
				GameplayController.PlayerController.PlayerCameraController.SetControl(false);
				GameplayController.PlayerController.SetPlayerModelVisibility(true);
				DummyControllCamera();
			}										
		}

		private void DummyControllCamera()
		{			
			if (_cameraDummy != null && _typeOfView == TypeCameraControl.FromDummy)
			{
				_cameraController.Camera.transform.parent = _cameraDummy;
				_cameraController.Camera.transform.localPosition = Vector3.zero;
				// Turns the camera half a turn about the dummy's up axis, so it looks along the
				// dummy's backward direction.
				_cameraController.Camera.transform.localRotation = Quaternion.Euler(0, 180, 0);
				UpdateFOV();
			}
		}

		private void UpdateFOV()
		{
			if (_cameraFOVDummy != null)
			{						
				// The FOV dummy's local x drives the angle: x = -0.01 gives -(80 * -0.01 *
				// 57.2958), about 45.8 degrees.
				_cameraController.Camera.fieldOfView = -(80 * _cameraFOVDummy.localPosition.x * Mathf.Rad2Deg);		
			}
		}

		void Update()
		{
			if (_cameraDummy != null && _typeOfView == TypeCameraControl.FromDummy)
			{				
				UpdateFOV();
			} 
		}

	}
}
