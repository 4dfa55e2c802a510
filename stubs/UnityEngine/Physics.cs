// Stand-in for Unity's engine: box colliders and the physics queries the game makes (3D overlap and raycast, 2D point test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal bool Live => !destroyed && enabled && owner.activeInHierarchy;
		internal abstract bool Overlaps(Vector3 centre, float radius);
		internal abstract bool Hit(Ray ray, float maxDistance, out RaycastHit hit);
	}

	/// <summary>A box of size about center, scaled, turned and placed by the transform.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		Vector3 WorldCenter => transform.TransformPoint(center);

		Vector3 HalfExtents
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
			}
		}

		internal override bool Overlaps(Vector3 centre, float radius)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (centre - WorldCenter), h = HalfExtents;
			Vector3 closest = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			return (p - closest).sqrMagnitude <= radius * radius;
		}

		/// <summary>The ray in the box's own frame against its slabs; a ray starting inside misses, as in Unity.</summary>
		internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - WorldCenter), d = inv * ray.direction, h = HalfExtents;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return false;
			}
			if (tMin < 0f || tMin > maxDistance) return false;
			hit = new RaycastHit { collider = this, distance = tMin };
			return true;
		}
	}

	public static class Physics
	{
		internal static bool InMask(Component c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

		/// <summary>Active, enabled colliders on a layer in the mask that touch the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Engine.colliders)
				if (c.Live && InMask(c, layerMask) && c.Overlaps(position, radius)) found.Add(c);
			return found.ToArray();
		}

		/// <summary>The nearest hit within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			foreach (Collider c in Engine.colliders)
				if (c.Live && InMask(c, layerMask) && c.Hit(ray, maxDistance, out RaycastHit h) && (hitInfo.collider == null || h.distance < hitInfo.distance))
					hitInfo = h;
			return hitInfo.collider != null;
		}
	}

	public abstract class Collider2D : Component
	{
		internal bool Live => !destroyed && owner.activeInHierarchy;
		internal abstract bool OverlapPoint(Vector2 point);
	}

	/// <summary>An x-y rectangle of size about offset, scaled by the transform's lossy scale.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset { get; set; }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override bool OverlapPoint(Vector2 point)
		{
			Vector3 c = transform.TransformPoint(offset), s = transform.lossyScale;
			return Math.Abs(point.x - c.x) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(point.y - c.y) <= Math.Abs(size.y * s.y) / 2f;
		}
	}

	public static class Physics2D
	{
		/// <summary>The collider under the point; where several are, the one with the lowest world z.</summary>
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			Collider2D best = null;
			float bestZ = float.PositiveInfinity;
			foreach (Collider2D c in Engine.colliders2D)
			{
				if (!c.Live || !Physics.InMask(c, layerMask) || !c.OverlapPoint(point)) continue;
				float z = c.transform.position.z;
				if (z < bestZ) { best = c; bestZ = z; }
			}
			return best;
		}
	}
}
