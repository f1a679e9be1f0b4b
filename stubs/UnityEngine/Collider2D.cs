// Stand-in for the Unity engine: Collider2D, a 2D physics shape; the shapes answer Physics2D's queries in world space
// (transform position and lossy scale; rotation is ignored).
namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		/// <summary>The world-space box around the shape.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>Whether the shape takes part in queries on these layers (enabled, on an active object, layer in the mask).</summary>
		internal bool InQuery(int layerMask)
		{
			return enabled && gameObject.activeInHierarchy && (layerMask & (1 << gameObject.layer)) != 0;
		}

		internal Vector2 ToWorld(Vector2 local)
		{
			Vector3 scale = transform.lossyScale, position = transform.position;
			return new Vector2(position.x + local.x * scale.x, position.y + local.y * scale.y);
		}

		/// <summary>First hit of a ray (direction normalised) within maxDistance; a ray starting inside reports distance 0.</summary>
		internal abstract bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal);

		/// <summary>Whether the shape touches the closed box [min, max].</summary>
		internal abstract bool OverlapsBox(Vector2 min, Vector2 max);

		/// <summary>Distance from the point to the shape (0 inside a solid shape).</summary>
		internal abstract float DistanceTo(Vector2 point);
	}
}
