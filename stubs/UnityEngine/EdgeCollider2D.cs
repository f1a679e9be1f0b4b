// Stand-in for the Unity engine: EdgeCollider2D, a chain of line segments (hollow; hit from either side).
using System;

namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		Vector2[] WorldPoints()
		{
			var world = new Vector2[points.Length];
			for (int i = 0; i < world.Length; i++)
				world[i] = ToWorld(offset + points[i]);
			return world;
		}

		public override Bounds bounds
		{
			get
			{
				Vector2[] world = WorldPoints();
				var b = new Bounds(new Vector3(world[0].x, world[0].y, transform.position.z), Vector3.zero);
				foreach (Vector2 p in world)
					b.Encapsulate(new Vector3(p.x, p.y, transform.position.z));
				return b;
			}
		}

		internal override bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector2.zero;
			Vector2[] world = WorldPoints();
			for (int i = 0; i + 1 < world.Length; i++)
			{
				Vector2 a = world[i], edge = world[i + 1] - a, ao = a - origin;
				float denominator = Cross(direction, edge);
				if (denominator == 0f)
					continue;
				float t = Cross(ao, edge) / denominator, s = Cross(ao, direction) / denominator;
				if (t < 0f || t > maxDistance || t >= distance || s < 0f || s > 1f)
					continue;
				distance = t;
				normal = new Vector2(-edge.y, edge.x).normalized;
				if (Vector2.Dot(normal, direction) > 0f)
					normal = -normal;
			}
			return distance <= maxDistance;
		}

		internal override bool OverlapsBox(Vector2 min, Vector2 max)
		{
			Vector2[] world = WorldPoints();
			for (int i = 0; i + 1 < world.Length; i++)
				if (SegmentTouchesBox(world[i], world[i + 1], min, max))
					return true;
			return false;
		}

		internal override float DistanceTo(Vector2 point)
		{
			Vector2[] world = WorldPoints();
			float best = float.PositiveInfinity;
			for (int i = 0; i + 1 < world.Length; i++)
			{
				Vector2 a = world[i], edge = world[i + 1] - a;
				float s = edge.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, edge) / edge.sqrMagnitude) : 0f;
				best = Math.Min(best, Vector2.Distance(point, a + edge * s));
			}
			return best;
		}

		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		/// <summary>Clips the segment against the closed box (Liang-Barsky).</summary>
		static bool SegmentTouchesBox(Vector2 a, Vector2 b, Vector2 min, Vector2 max)
		{
			float enter = 0f, exit = 1f;
			Vector2 d = b - a;
			for (int axis = 0; axis < 2; axis++)
			{
				if (d[axis] == 0f)
				{
					if (a[axis] < min[axis] || a[axis] > max[axis])
						return false;
					continue;
				}
				float t1 = (min[axis] - a[axis]) / d[axis], t2 = (max[axis] - a[axis]) / d[axis];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter <= exit;
		}
	}
}
