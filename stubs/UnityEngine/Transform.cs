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

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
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
			get { return parentTransform == null ? localRotation : Multiply(parentTransform.rotation, localRotation); }
			set { localRotation = parentTransform == null ? value : Multiply(Inverse(parentTransform.rotation), value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				return parentTransform == null ? s : Scale(parentTransform.lossyScale, s, false);
			}
		}

		/// <summary>Rotates by the given Euler angles (degrees) around the object's own axes.</summary>
		public void Rotate(Vector3 eulers) { localRotation = Multiply(localRotation, Quaternion.Euler(eulers)); }

		internal Vector3 TransformPoint(Vector3 local)
		{
			Vector3 p = Rotate(rotation, Scale(lossyScale, local, false));
			Vector3 origin = position;
			return new Vector3(origin.x + p.x, origin.y + p.y, origin.z + p.z);
		}

		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 origin = position;
			Vector3 d = new Vector3(world.x - origin.x, world.y - origin.y, world.z - origin.z);
			return Scale(lossyScale, Rotate(Inverse(rotation), d), true);
		}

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
				localScale = newParent == null ? worldScale : Scale(newParent.lossyScale, worldScale, true);
			}
			EngineLoop.ActiveChanged(owner, wasActive);
		}

		internal void DetachFromParent()
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		static Vector3 Scale(Vector3 s, Vector3 v, bool divide)
		{
			return divide
				? new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z)
				: new Vector3(s.x * v.x, s.y * v.y, s.z * v.z);
		}

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2u x (u x v), with u the vector part of q.
			float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
			float ccx = q.y * cz - q.z * cy, ccy = q.z * cx - q.x * cz, ccz = q.x * cy - q.y * cx;
			return new Vector3(v.x + 2f * (q.w * cx + ccx), v.y + 2f * (q.w * cy + ccy), v.z + 2f * (q.w * cz + ccz));
		}
	}
}
