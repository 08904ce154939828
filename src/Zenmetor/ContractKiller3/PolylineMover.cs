using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Lengths along a polyline: its whole length, and how far along it a point lies (measured to the
	/// point of the polyline closest to it).
	/// </summary>
	public class PolylineMover
	{
		readonly Vector3[] _points;

		public PolylineMover(Vector3[] points)
		{
			_points = points ?? new Vector3[0];
			for (int i = 1; i < _points.Length; ++i)
				Length += (_points[i] - _points[i - 1]).magnitude;
		}

		public float Length { get; private set; }

		public float LengthAtPoint(Vector3 point)
		{
			if (_points.Length == 0)
				return 0f;

			float bestDistance = (point - _points[0]).sqrMagnitude;
			float bestLength = 0f;
			float traveled = 0f;
			for (int i = 1; i < _points.Length; ++i)
			{
				Vector3 a = _points[i - 1];
				Vector3 segment = _points[i] - a;
				float segmentLength = segment.magnitude;
				float along = segmentLength > 0f ? Mathf.Clamp(Vector3.Dot(point - a, segment / segmentLength), 0f, segmentLength) : 0f;
				Vector3 closest = segmentLength > 0f ? a + segment / segmentLength * along : a;
				float distance = (point - closest).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					bestLength = traveled + along;
				}
				traveled += segmentLength;
			}
			return bestLength;
		}
	}
}
