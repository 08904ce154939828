/*
 * Evaluates a cubic Bézier curve at t from two endpoints and tangents given relative to those
 * endpoints.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class BezierSpline
    {
        public static Vector3 GetValue(Vector3 startPosition, Vector3 startTangent, Vector3 endPosition, Vector3 endTangent, float t)
        {
            // Tangents arrive as offsets and are turned into absolute control points.
            startTangent += startPosition;
            endTangent += endPosition;

            float t2 = t*t;
            float oneMinusT = 1f - t;
            float oneMinusT2 = oneMinusT*oneMinusT;

            // Bernstein weights (1−t)³, 3(1−t)²t, 3(1−t)t², t³; at t = 0.5 they are 0.125, 0.375,
            // 0.375, 0.125.
            return startPosition*(oneMinusT2*oneMinusT)
                   + startTangent*(3*oneMinusT2*t)
                   + endTangent*(3*oneMinusT*t2)
                   + endPosition*(t2*t);
        }
    }
}
