// Stand-in for the Unity engine: Object, the base of every engine object (identity, name, destroyed-equals-null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		readonly int instanceId = ++nextInstanceId;
		string objectName = "";
		internal bool isDestroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !this; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>A copy of a GameObject with its children (for a component: the copy of it in such a copy), or of an asset; see Cloner.</summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj) { EngineLoop.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target) { EngineLoop.DontDestroyOnLoad(target); }

		public static T FindObjectOfType<T>() where T : Object { List<Object> found = EngineLoop.FindObjects(typeof(T)); return found.Count > 0 ? (T)found[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindObjects(type).ToArray(); }
	}
}
