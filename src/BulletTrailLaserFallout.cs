using UnityEngine;

public class BulletTrailLaserFallout : BulletTrail
{
    /** length of the trail in meters */
    public float TrailLength = 50f;
    /** desire to deviate a bit from the source point (to avoid shots from the same point looking absolutely the same)*/
    public float DeviationRadius = 0.1f;
    /** normalized line points. t=0 is at the start, t=1 is at the end */
    public float[] Points = new float[]{ 0, 0.5f, 1f };
    /** width at the start point */
    public float StartWidth = 0.5f;
    /** width at the end point */
    public float EndWidth = 0.2f;
    /** a shift of the original point of the bullet trail, to reside in line with the gun muzzle */
    public Vector3 SourcePointShift = Vector3.zero;

    protected override int GetVertexCount()
    {
        // Vertex count must match Points.Length, since DoBlink writes one vertex per entry.
        return Points.Length;
    }

    /// <summary>
    /// Always TrailLength long from the shifted start. lastPoint only sets the direction. Example:
    /// Points {0, 0.5, 1} with 50 m puts vertices at 0, 25 and 50 m.
    /// </summary>
    protected override void DoBlink(Vector3 firstPoint, Vector3 lastPoint)
    {
        // calculate direction of the bullet and necessary deviation
        Vector3 direction = (lastPoint - firstPoint).normalized;
        // Added in world space, not rotated with the shot.
        firstPoint += SourcePointShift;
        firstPoint += GetRandomPointOnDisk(direction, DeviationRadius);
        // calculate points
        for (int i = 0; i < Points.Length; i++)
        {
            _lineRenderer.SetPosition(i, firstPoint + Points[i] * TrailLength * direction);
        }
        // set the dimensions
        _lineRenderer.SetWidth(StartWidth, EndWidth);
        // take random texture sample to make shots looks different even with the same segment of the texture mapping
        _lineRenderer.material.mainTextureOffset = new Vector2(Random.value, -1 + 2 * Random.Range(0, 2));
        SetAlpha(1f);
    }

    private static Vector3 GetRandomPointOnDisk(Vector3 direction, float radius)
    {
        // If direction is vertical, the cross product is zero and no deviation is applied. The
        // distance is uniform in [0, radius].
        Vector3 orthogonal = Random.Range(0f, radius) * Vector3.Cross(direction, Vector3.up).normalized;
        Quaternion rotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), direction);

        return rotation * orthogonal;
    }
}
