// Stand-in for the Unity engine: Physics raycasts against the enabled colliders' world bounds (no simulation).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		internal float distance;
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);   // every layer but "Ignore Raycast"

		// The nearest hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default;
			foreach (Collider c in EngineCore.FindObjects(typeof(Collider), false))
				if (c.enabled && (DefaultRaycastLayers & (1 << c.gameObject.layer)) != 0 && Intersect(ray, c.bounds, out float d) && (hitInfo.collider == null || d < hitInfo.distance))
					hitInfo = new RaycastHit { collider = c, distance = d };
			return hitInfo.collider != null;
		}

		// Slab test of a ray against an axis-aligned box; a ray starting inside hits at distance 0.
		static bool Intersect(Ray ray, Bounds b, out float dist)
		{
			float tmin = 0f, tmax = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			dist = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}
	}
}
