// Part of the NGUI stand-in: marks a camera that sees the UI, and holds the state of the current touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// One finger or the mouse: its screen position.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
	}

	/// <summary>
	/// The enabled UI cameras, in the order they were enabled.
	/// </summary>
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	/// <summary>
	/// The camera that sent the current input message; set by whoever simulates input.
	/// </summary>
	public static Camera currentCamera;

	public static MouseOrTouch currentTouch;

	public static int currentTouchID = -1;

	public bool allowMultiTouch = true;

	private Camera _camera;

	/// <summary>
	/// The UI camera that handles input: the first one enabled that still exists.
	/// </summary>
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam != null) return cam;
			}
			return null;
		}
	}

	/// <summary>
	/// The engine camera of the first UI camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera handler = eventHandler;
			return handler != null ? handler.cachedCamera : null;
		}
	}

	public Camera cachedCamera
	{
		get
		{
			if (_camera == null) _camera = GetComponent<Camera>();
			return _camera;
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
