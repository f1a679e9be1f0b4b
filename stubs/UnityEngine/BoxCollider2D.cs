// Stand-in for the Unity engine: BoxCollider2D, a solid axis-aligned rectangle collider.
using System;

namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		void WorldBox(out Vector2 min, out Vector2 max)
		{
			Vector2 center = ToWorld(offset);
			Vector3 scale = transform.lossyScale;
			Vector2 half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2f;
			min = center - half;
			max = center + half;
		}

		public override Bounds bounds
		{
			get
			{
				Vector2 min, max;
				WorldBox(out min, out max);
				return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), max - min);
			}
		}

		internal override bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			Vector2 min, max;
			WorldBox(out min, out max);
			distance = 0f;
			normal = -direction;
			if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y)
				return true;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			for (int axis = 0; axis < 2; axis++)
			{
				float o = origin[axis], d = direction[axis], lo = min[axis], hi = max[axis];
				if (d == 0f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if (t1 > enter)
				{
					enter = t1;
					normal = axis == 0 ? new Vector2(-Math.Sign(d), 0f) : new Vector2(0f, -Math.Sign(d));
				}
				exit = Math.Min(exit, t2);
			}
			if (enter > exit || enter < 0f || enter > maxDistance)
				return false;
			distance = enter;
			return true;
		}

		internal override bool OverlapsBox(Vector2 boxMin, Vector2 boxMax)
		{
			Vector2 min, max;
			WorldBox(out min, out max);
			return min.x <= boxMax.x && max.x >= boxMin.x && min.y <= boxMax.y && max.y >= boxMin.y;
		}

		internal override float DistanceTo(Vector2 point)
		{
			Vector2 min, max;
			WorldBox(out min, out max);
			float dx = Math.Max(Math.Max(min.x - point.x, point.x - max.x), 0f), dy = Math.Max(Math.Max(min.y - point.y, point.y - max.y), 0f);
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
