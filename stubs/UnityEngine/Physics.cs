// Part of the engine stand-in (UnityEngine): colliders and bodies keep their values. There is no simulation: a ray
// is tested against the box, sphere and capsule colliders that active objects carry, from their serialized centre,
// size, radius and height in world space (the transform's position, rotation and scale), nearest hit first. A ray
// that starts inside a collider doesn't hit it, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider()
		{
			enabled = true;
		}

		public bool enabled { get; set; }
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float enter;
			Vector3 normal;
			if (!Intersect(ray, out enter, out normal) || enter > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(enter), normal = normal, distance = enter, collider = this };
			return true;
		}

		/// <summary>Where the ray enters the shape (its distance along the ray, 0 or more) and the surface normal there.</summary>
		internal virtual bool Intersect(Ray ray, out float enter, out Vector3 normal)
		{
			enter = 0f;
			normal = Vector3.zero;
			return false;
		}

		/// <summary>The nearer root of |origin + t dir - centre|^2 = radius^2 (dir of unit length), when it is 0 or more.</summary>
		internal static bool EnterSphere(Vector3 origin, Vector3 dir, Vector3 centre, float radius, out float enter)
		{
			Vector3 m = origin - centre;
			float b = Vector3.Dot(m, dir);
			float c = m.sqrMagnitude - radius * radius;
			float disc = b * b - c;
			enter = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
			return disc >= 0f && c > 0f && enter >= 0f;
		}

		internal float MaxScale(int skipAxis)
		{
			Vector3 s = transform.lossyScale;
			float max = 0f;
			for (int i = 0; i < 3; i++)
				if (i != skipAxis) max = Mathf.Max(max, Mathf.Abs(s[i]));
			return max;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
		}

		// the slab test in the box's own space, where the ray keeps its parameter (distance in the world)
		internal override bool Intersect(Ray ray, out float enter, out Vector3 normal)
		{
			Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 dir = transform.InverseTransformVector(ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int nearAxis = -1;
			for (int i = 0; i < 3; i++)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(dir[i]) < 1E-9f)
				{
					// parallel to this slab and outside it: a miss
					if (Mathf.Abs(origin[i]) > half) { nearAxis = -1; break; }
					continue;
				}
				float t1 = (-half - origin[i]) / dir[i], t2 = (half - origin[i]) / dir[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; nearAxis = i; }
				far = Mathf.Min(far, t2);
			}
			enter = near;
			normal = Vector3.zero;
			if (nearAxis < 0 || near > far || near < 0f) return false;
			Vector3 local = Vector3.zero;
			local[nearAxis] = dir[nearAxis] > 0f ? -1f : 1f;
			normal = transform.TransformDirection(local);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool Intersect(Ray ray, out float enter, out Vector3 normal)
		{
			Vector3 centre = transform.TransformPoint(center);
			bool hit = EnterSphere(ray.origin, ray.direction, centre, radius * MaxScale(-1), out enter);
			normal = hit ? (ray.GetPoint(enter) - centre).normalized : Vector3.zero;
			return hit;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis along the height: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		// the nearest of the side (a cylinder between the cap centres) and the two caps
		internal override bool Intersect(Ray ray, out float enter, out Vector3 normal)
		{
			float r = radius * MaxScale(direction);
			Vector3 axis = Vector3.zero;
			axis[direction] = 1f;
			axis = transform.TransformDirection(axis);
			float half = Mathf.Max(0f, Mathf.Abs(height * transform.lossyScale[direction]) * 0.5f - r);
			Vector3 centre = transform.TransformPoint(center);
			Vector3 a = centre - axis * half, b = centre + axis * half;

			enter = float.PositiveInfinity;
			// the ray starts inside when its origin is within r of the segment
			if ((ray.origin - ClosestOnSegment(ray.origin, a, b)).sqrMagnitude <= r * r) return Miss(out normal);
			Vector3 m = ray.origin - a;
			Vector3 dPerp = ray.direction - axis * Vector3.Dot(ray.direction, axis);
			Vector3 mPerp = m - axis * Vector3.Dot(m, axis);
			float qa = dPerp.sqrMagnitude, qb = Vector3.Dot(mPerp, dPerp), qc = mPerp.sqrMagnitude - r * r;
			float disc = qb * qb - qa * qc;
			if (qa > 1E-12f && disc >= 0f)
			{
				float t = (-qb - Mathf.Sqrt(disc)) / qa;
				float along = Vector3.Dot(m + ray.direction * t, axis);
				if (t >= 0f && along >= 0f && along <= 2f * half) enter = t;
			}
			float cap;
			if (EnterSphere(ray.origin, ray.direction, a, r, out cap) && cap < enter) enter = cap;
			if (EnterSphere(ray.origin, ray.direction, b, r, out cap) && cap < enter) enter = cap;
			if (float.IsPositiveInfinity(enter)) return Miss(out normal);
			Vector3 point = ray.GetPoint(enter);
			normal = (point - ClosestOnSegment(point, a, b)).normalized;
			return true;
		}

		static bool Miss(out Vector3 normal)
		{
			normal = Vector3.zero;
			return false;
		}

		static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = ab.sqrMagnitude;
			return len < 1E-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}
	}

	public class Rigidbody : Component
	{
		public Rigidbody()
		{
			mass = 1f;
			useGravity = true;
		}

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; }
		public bool useGravity { get; set; }
		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddForce(float x, float y, float z) { }
		public void AddTorque(Vector3 torque) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
		public void AddTorque(float x, float y, float z) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
		public void Sleep() { }
		public void WakeUp() { }
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance)
		{
			return Raycast(ray, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			return RaycastAll(ray, maxDistance, layerMask).Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), maxDistance, layerMask);
		}

		/// <summary>Every enabled collider of an active object on a layer of the mask that the ray enters within maxDistance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in EngineHost.FindLiveObjects(typeof(Collider)))
			{
				Collider collider = (Collider)o;
				RaycastHit hit;
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out hit, maxDistance))
					hits.Add(hit);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}
	}
}
