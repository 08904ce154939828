/*
 * Turns an aim position into a wobbling AI target whose sideways and vertical offsets grow with
 * horizontal distance and oscillate over time.
 */
using UnityEngine;

public class AITargeter
{
    private Vector3 _target;
    private float _seed;

    public AITargeter()
    {
        // A random time offset keeps separate targeters out of phase with each other.
        _seed = Random.Range(0.0f, 100.0f);
    }

	public System.Func<Vector3> targeterFunc
	{
		get { return () => { return _target; }; }
	}

    public void Update(Vector3 aimingPosition, Vector3 aiPosition)
    {
        _target = aimingPosition;

        Vector3 direction = (aimingPosition-aiPosition);

        Vector3 vec0 = Vector3.Cross(Vector3.up, direction).normalized;
        direction.y = 0.0f;

        float length = direction.magnitude;
        
        // Lerp clamps its factor, so offset0 goes from 0.25 to 1.5 between 3 and 15 units, and
        // offset1 goes from 0 to 3 between 5 and 10 units.
        float offset0 = Mathf.Lerp(0.25f, 1.5f, (length-3.0f)/12.0f);
        float offset1 = Mathf.Lerp(0, 3f, (length - 5.0f) / 5.0f);
        
        float time = Time.time + _seed;

        float x = offset0*Mathf.Abs(Mathf.Sin(time*0.5f))*Mathf.Cos(time);
        float y = offset1*0.2f - 0.8f*offset1*Mathf.Abs(Mathf.Cos(time*0.5f)) * Mathf.Abs(Mathf.Sin(time*1.2f));

        _target += vec0*x;
        _target += Vector3.up*y;
    }
}
