/*
 * Shows a two-point line between given points. When started with Blink, it fades over m_trailTime
 * seconds and then deactivates its object; after Show it stays visible until Hide. Fading advances
 * only when something calls DoUpdate, and subclasses change the vertex count and how points and
 * alpha are applied through the virtual hooks.
 */
using UnityEngine;

public class BulletTrail : MonoBehaviour
{
	/**Total trail time. Max alpha is set in the renderers material*/
	public float m_trailTime;
	
	protected Color _alphaColor = Color.white;
	protected LineRenderer _lineRenderer;

	protected float _trailTimeLeft;
	
	public void Blink(Vector3 firstPoint, Vector3 lastPoint)
	{
		DoBlink(firstPoint, lastPoint);

		_trailTimeLeft = m_trailTime;
		gameObject.SetActive(true);
	}

	public void Show(Vector3 posFrom, Vector3 posTo)
	{
		DoBlink(posFrom, posTo);

		// A negative time makes DoUpdate return at once, so the trail never fades; Blink with
		// m_trailTime at zero or below behaves the same way.
		_trailTimeLeft = -1.0f;
		gameObject.SetActive(true);
	}

	public void SetPos(Vector3 posFrom, Vector3 posTo)
	{
		_lineRenderer.SetPosition(0, posFrom);
		_lineRenderer.SetPosition(1, posTo);
	}
	
	protected void SetAlpha(float alpha)
	{
		_alphaColor.a = alpha;
		UpdateAlpha();
	}

	protected virtual void DoAwake() {}

	protected virtual void DoBlink(Vector3 firstPoint, Vector3 lastPoint)
	{
		SetPos (firstPoint, lastPoint);
		SetAlpha (1.0f);
	}

	protected virtual int GetVertexCount()
	{
		return 2;
	}

	protected virtual void UpdateAlpha()
	{
		_lineRenderer.SetColors(_alphaColor, _alphaColor);
	}

	public virtual void DoUpdate()
	{
		if (_trailTimeLeft <= 0)
			return;

		_trailTimeLeft -= Time.deltaTime;

		if (_trailTimeLeft <= 0.0f)
		{
			Hide();
			return;
		}

		// Linear fade: with m_trailTime 0.5 and 0.2 seconds elapsed, 0.3 is left and alpha is 0.6.
		SetAlpha(_trailTimeLeft / m_trailTime);
	}

	private void Awake()
	{
		_lineRenderer = gameObject.GetComponent<LineRenderer>();
		// GetVertexCount is virtual and called here, so a subclass must have its count ready by
		// Awake.
		_lineRenderer.SetVertexCount(GetVertexCount());
		DoAwake();

	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
