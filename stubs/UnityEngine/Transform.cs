// Stand-in for the Unity engine: Transform, the parent/child hierarchy and the local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = new Quaternion(0f, 0f, 0f, 1f);
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

		public Transform parent { get { return parentTransform; } }
		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		/// <summary>Rotates by the given Euler angles (degrees) around the object's own axes.</summary>
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		internal Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }
		internal Vector3 InverseTransformPoint(Vector3 world) { return Unscale(lossyScale, Inverse(rotation) * (world - position)); }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		/// <summary>Re-parents; with worldPositionStays the world position, rotation and scale are kept.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform)
				return;
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			bool wasActive = owner.activeInHierarchy;
			owner.sceneHandle = root.gameObject.sceneHandle;
			DetachFromParent();
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = newParent == null ? worldScale : Unscale(newParent.lossyScale, worldScale);
			}
			EngineLoop.ActiveChanged(owner, wasActive);
		}

		internal void DetachFromParent()
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		static Vector3 Unscale(Vector3 s, Vector3 v) { return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z); }

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	}
}
