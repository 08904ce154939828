/*
 * Turns a polyline into cubic Bézier control points. Between each pair of points it inserts two
 * handles on the segment, each a third of its length from an end and capped at maxOfset, so n
 * points give 2n controls; (0,0,0),(3,0,0) gives (0,0,0),(1,0,0),(2,0,0),(3,0,0).
 */
using UnityEngine;

public class CurveUtil
{
	public static Vector3[] SimpleTripleCurve(Vector3[] points)
	{
		// float.MaxValue leaves the one-third offsets uncapped.
		return OffsetTripleCurve(points, float.MaxValue);
	}

	public static Vector3[] OffsetTripleCurve(Vector3[] points, float maxOfset)
	{
		// A zero cap returns the input array unchanged, with n points rather than 2n.
		if (Mathf.Approximately(maxOfset, 0))
		{
			return points;
		}

        var controls = new Vector3[points.Length * 2];
        int pos = 0;
        controls[pos++] = points[0];
        for (int cpi = 0; cpi < points.Length - 1; ++cpi)
        {
            var p0 = points[cpi];
            var p1 = points[cpi + 1];
            Vector3 dir = (p1 - p0).normalized;
            float dist = Mathf.Clamp((p1 - p0).magnitude / 3, 0, maxOfset);
            controls[pos++] = p0 + dir * dist;
            controls[pos++] = p1 - dir * dist;
        }

        controls[pos++] = points[points.Length - 1];

		return controls;
	}
}
