using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's cameras: the world camera and the first-person camera that sits in the hands
	/// (which hang under HandsRoot). While control is off, the player's look does not move them (in
	/// cutscenes and at the end of a mission). The view zooms in to the weapon's field of view and
	/// back out.
	/// </summary>
	public class PlayerCameraController : MonoBehaviour
	{
		const string HANDS_ROOT_NAME = "HandsRoot";
		const string FIRST_PERSON_CAMERA_NAME = "FirstPersonCamera";

		public Camera Camera;
		public Camera FirstPersonCamera;
		public Transform HandsRoot;

		public bool isControlled { get; private set; }

		/// <summary>
		/// True from the start of a zoom in until the zoom out.
		/// </summary>
		public bool isZoomed { get; private set; }

		float _unzoomedFieldOfView;

		void Awake()
		{
			if (Camera == null)
				Camera = GetComponentInChildren<Camera>() ?? NewChild("WorldCamera").AddComponent<Camera>();
			// The world camera is the main camera: the player's shots start from it.
			Camera.gameObject.tag = "MainCamera";
			if (FirstPersonCamera == null)
				FirstPersonCamera = NewChild(FIRST_PERSON_CAMERA_NAME).AddComponent<Camera>();
			if (HandsRoot == null)
				HandsRoot = NewChild(HANDS_ROOT_NAME).transform;
			isControlled = true;
		}

		public void SetControl(bool control)
		{
			isControlled = control;
		}

		/// <summary>
		/// The hands play their zoom and the camera takes the field of view; the zoomed view is on
		/// when the hands are done.
		/// </summary>
		public void ZoomIn(FirstPersonBehaviour hands, float fieldOfView)
		{
			isZoomed = true;
			hands.ZoomIn(() => GameMessenger.Get<MessageViewChangeFinished>().Send(ViewType.FirstPersonZooming));
			_unzoomedFieldOfView = Camera.fieldOfView;
			Camera.fieldOfView = fieldOfView;
			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPersonZooming);
		}

		public void ZoomOut(FirstPersonBehaviour hands)
		{
			if (!isZoomed)
				return;

			isZoomed = false;
			hands.ZoomOut(() => GameMessenger.Get<MessageViewChangeFinished>().Send(ViewType.FirstPerson));
			Camera.fieldOfView = _unzoomedFieldOfView;
			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPerson);
		}

		GameObject NewChild(string childName)
		{
			var child = new GameObject(childName);
			child.transform.parent = transform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			return child;
		}
	}

	/// <summary>
	/// The first-person hands: their animation, where the camera sits in them and where the weapon is
	/// held.
	/// </summary>
	public class PlayerHands : MonoBehaviour
	{
		public Animation Animation;
		public Transform CameraMountTransform;
		public Transform WeaponMountTransform;

		void Awake()
		{
			if (Animation == null)
				Animation = GetComponentInChildren<Animation>() ?? gameObject.AddComponent<Animation>();
			if (CameraMountTransform == null)
				CameraMountTransform = transform;
			if (WeaponMountTransform == null)
				WeaponMountTransform = transform;
		}
	}
}
