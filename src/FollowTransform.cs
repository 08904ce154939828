using UnityEngine;

/// <summary>
/// Keeps a UI element over a transform that another camera sees: every frame the target's point
/// in targetCamera's view becomes the same point in the UI camera's view.
/// </summary>
public class FollowTransform : MonoBehaviour
{
	public Transform target;
	public Camera targetCamera;

	private Transform _transform;

	/// <summary>
	/// Stops following.
	/// </summary>
	public void Reset()
	{
		target = null;
		targetCamera = null;
	}

	private void Awake()
	{
		_transform = transform;
	}

	private void LateUpdate()
	{
		Camera uiCamera = UICamera.mainCamera;
		if (target == null || targetCamera == null || uiCamera == null)
		{
			return;
		}

		Vector3 viewportPoint = targetCamera.WorldToViewportPoint(target.position);
		Vector3 position = uiCamera.ViewportToWorldPoint(viewportPoint);
		position.z = _transform.position.z;
		_transform.position = position;
	}
}
