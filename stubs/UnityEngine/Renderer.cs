// Stand-in for the Unity engine: Renderer, what draws a GameObject; here it only keeps its switch and its bounds (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>World-space bounds: those of a TextMesh on the object (else an empty box at the origin) moved and scaled by the
		/// transform (rotation is ignored).</summary>
		public Bounds bounds
		{
			get
			{
				TextMesh textMesh = GetComponent<TextMesh>();
				Bounds local = textMesh != null ? textMesh.GetLocalBounds() : new Bounds(Vector3.zero, Vector3.zero);
				Vector3 scale = transform.lossyScale;
				Vector3 center = transform.position + Vector3.Scale(local.center, scale);
				Vector3 size = Vector3.Scale(local.size, scale);
				return new Bounds(center, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
			}
		}
	}
}
