// Part of the NGUI stand-in: moves a panel (through its scroll view, if any) towards a target position.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>
	/// Called once the panel has arrived.
	/// </summary>
	public OnFinished onFinished;

	private UIScrollView _scrollView;
	private UIPanel _panel;

	/// <summary>
	/// Starts (or retargets) the spring on go, clearing onFinished; enables the component.
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		if (_panel == null)
		{
			_panel = GetComponent<UIPanel>();
			_scrollView = GetComponent<UIScrollView>();
		}

		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool arrived = (after - target).sqrMagnitude < 0.01f;
		if (arrived)
		{
			after = target;
		}
		Move(after - before);

		if (arrived)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}

	private void Move(Vector3 offset)
	{
		if (_scrollView != null)
		{
			_scrollView.MoveRelative(offset);
			return;
		}
		transform.localPosition += offset;
		if (_panel != null)
		{
			Vector2 co = _panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			_panel.clipOffset = co;
		}
	}
}
