// Part of the NGUI stand-in: the base of widgets and panels (anchors, corners, cached transform).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: the target it follows, a fraction of the target's side, and an offset in
	/// pixels. The stand-in keeps the values; layout follows the rect's own size and position.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	private Transform _cachedTransform;
	private GameObject _cachedGameObject;
	private bool _started;

	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null) _cachedTransform = transform;
			return _cachedTransform;
		}
	}

	public GameObject cachedGameObject
	{
		get
		{
			if (_cachedGameObject == null) _cachedGameObject = gameObject;
			return _cachedGameObject;
		}
	}

	public abstract float alpha { get; set; }

	/// <summary>
	/// Corners in the rect's own space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public abstract Vector3[] localCorners { get; }

	/// <summary>
	/// Corners in world space, in the same order as localCorners.
	/// </summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>
	/// Marks cached values (alpha, geometry) stale. The stand-in recomputes them on every read.
	/// </summary>
	public virtual void Invalidate(bool includeChildren) { }

	/// <summary>
	/// Called when the rect moved under another parent: drops the cached transform.
	/// </summary>
	public virtual void ParentHasChanged()
	{
		_cachedTransform = null;
	}

	public void ResetAnchors() { }

	public void UpdateAnchors() { }

	/// <summary>
	/// Mid-points of the left, top, right and bottom sides, in the space of relativeTo (world space
	/// when it is null).
	/// </summary>
	public virtual Vector3[] GetSides(Transform relativeTo)
	{
		Vector3[] corners = worldCorners;
		Vector3[] sides = new Vector3[4];
		sides[0] = Vector3.Lerp(corners[0], corners[1], 0.5f);
		sides[1] = Vector3.Lerp(corners[1], corners[2], 0.5f);
		sides[2] = Vector3.Lerp(corners[2], corners[3], 0.5f);
		sides[3] = Vector3.Lerp(corners[3], corners[0], 0.5f);
		if (relativeTo != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				sides[i] = relativeTo.InverseTransformPoint(sides[i]);
			}
		}
		return sides;
	}

	protected virtual void Awake() { }

	protected virtual void OnEnable() { }

	protected virtual void OnDisable() { }

	protected virtual void Start()
	{
		if (!_started)
		{
			_started = true;
			OnStart();
		}
	}

	/// <summary>
	/// Runs once, from the first Start.
	/// </summary>
	protected virtual void OnStart() { }

	protected virtual void Update() { }
}
