// Stand-in for the Unity engine: Instantiate's copying and the non-null defaults Unity gives serialized fields.
//
// What is copied, as Unity's serializer does: for game scripts, public fields and [SerializeField] non-public ones (not static,
// readonly or [NonSerialized]) through the class hierarchy, when their type is serializable (primitives, enums, strings,
// structs, UnityEngine.Object references, [Serializable] classes, and arrays/List<> of those). Fields declared in the
// stand-in assemblies (UnityEngine, tk2d, Rewired, Steamworks) stand for native engine state: all but readonly ones are
// copied. References to objects inside the original are re-pointed to the copies; references to other objects are shared;
// delegates are never copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10;
		static readonly HashSet<string> standInAssemblies = new HashSet<string> { "UnityEngine", "tk2d", "Rewired", "Steamworks" };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>(new IdentityComparer());
			EngineLoop.BuildScope outer = EngineLoop.scope;
			EngineLoop.BuildScope built = outer ?? new EngineLoop.BuildScope { sceneHandle = EngineLoop.activeScene };
			EngineLoop.scope = built;
			Object copy;
			try
			{
				if (go != null)
				{
					var pairs = new List<KeyValuePair<Component, Component>>();
					GameObject root = CopyTree(go, null, map, pairs);
					root.name = go.name + "(Clone)";
					root.transform.localPosition = go.transform.position;
					root.transform.localRotation = go.transform.rotation;
					foreach (KeyValuePair<Component, Component> pair in pairs)
						CopyFields(pair.Key, pair.Value, map, 0);
					copy = map[original];
				}
				else
				{
					copy = (Object)Activator.CreateInstance(original.GetType(), true);
					map[original] = copy;
					CopyFields(original, copy, map, 0);
					copy.name = original.name + "(Clone)";
				}
			}
			finally { EngineLoop.scope = outer; }
			if (outer == null)
				EngineLoop.Wake(built);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.active = source.active;
			map[source] = copy;
			Transform from = source.transform, to = copy.transform;
			map[from] = to;
			if (parent != null)
				to.SetParent(parent, false);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.isDestroyed)
					continue;
				Component cc = copy.AddComponentInternal(c.GetType(), false);
				if (c is Behaviour)
					((Behaviour)cc).isEnabled = ((Behaviour)c).isEnabled;
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in from.children)
				CopyTree(child.gameObject, to, map, pairs);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in FieldsOf(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			Object unityObject = value as Object;
			if (unityObject != null)
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			if (depth >= MaxDepth)
				return null;
			Type type = value.GetType();
			if (type.IsArray)
			{
				var array = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (IsSerializableClass(type))
			{
				object copy = NewInstance(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		/// <summary>Gives the null serialized fields of type string, array, List and [Serializable] class fresh empty values, as Unity does.</summary>
		internal static void FillSerializedDefaults(object target) { FillSerializedDefaults(target, new List<Type>()); }

		static void FillSerializedDefaults(object target, List<Type> filling)
		{
			filling.Add(target.GetType());
			foreach (FieldInfo f in FieldsOf(target.GetType()))
			{
				if (f.GetValue(target) != null || IsStandIn(f.DeclaringType))
					continue;
				Type type = f.FieldType;
				if (type == typeof(string))
					f.SetValue(target, "");
				else if (type.IsArray)
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				else if (IsList(type))
					f.SetValue(target, Activator.CreateInstance(type));
				else if (IsSerializableClass(type) && !filling.Contains(type))
				{
					object value = NewInstance(type);
					FillSerializedDefaults(value, filling);
					f.SetValue(target, value);
				}
			}
			filling.RemoveAt(filling.Count - 1);
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly || f.IsLiteral)
						continue;
					if (IsStandIn(t) || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && IsSerializable(f.FieldType))
						list.Add(f);
				}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		static bool IsStandIn(Type t) { return standInAssemblies.Contains(t.Assembly.GetName().Name); }

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (IsList(t))
				return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
		}

		/// <summary>A plain [Serializable] class of the game or the stand-ins (not a framework type such as object or Dictionary).</summary>
		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
		}

		static object NewInstance(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
		}

		sealed class IdentityComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}
}
