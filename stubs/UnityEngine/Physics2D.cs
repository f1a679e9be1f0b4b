// Stand-in for the Unity engine: Physics2D queries (rays and overlaps) over the enabled colliders of active objects,
// filtered by layer mask. No simulation runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static List<Collider2D> Candidates(int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType(typeof(Collider2D)))
				if (c.InQuery(layerMask))
					list.Add(c);
			return list;
		}

		/// <summary>The nearest hit of the ray within distance, or a hit with no collider.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var best = new RaycastHit2D();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero)
				return best;
			float nearest = float.PositiveInfinity;
			foreach (Collider2D c in Candidates(layerMask))
			{
				float d;
				Vector2 normal;
				if (c.Cast(origin, dir, distance, out d, out normal) && d < nearest)
				{
					nearest = d;
					best = new RaycastHit2D { collider = c, point = origin + dir * d, normal = normal, distance = d };
				}
			}
			return best;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Candidates(layerMask).FindAll(c => c.DistanceTo(point) <= 1e-4f).ToArray();
		}

		/// <summary>Colliders touching the box; the angle is ignored (boxes stay axis-aligned).</summary>
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			Vector2 half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) / 2f;
			return Candidates(layerMask).FindAll(c => c.OverlapsBox(point - half, point + half)).ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Candidates(layerMask).FindAll(c => c.DistanceTo(point) <= radius).ToArray();
		}
	}
}
