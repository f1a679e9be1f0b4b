// Stand-in for the Unity engine: GameObject, a named, tagged, activatable holder of components with a Transform.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isAsset;
		internal int sceneHandle;
		internal bool dormant;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			EngineLoop.Register(this);
			AddComponentInternal(typeof(Transform), false);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; }
		public int layer { get; set; }
		public Scene scene { get { return new Scene(transform.root.gameObject.sceneHandle); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			bool wasActive = activeInHierarchy;
			active = value;
			EngineLoop.ActiveChanged(this, wasActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

		internal Component AddComponentInternal(Type componentType, bool wake)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			Cloner.FillSerializedDefaults(c);
			if (wake)
				EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
					return c;
			return null;
		}
		public T[] GetComponents<T>() { var list = new List<T>(); Collect(list, false, false); return list.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { var list = new List<T>(); Collect(list, true, includeInactive); return list.Count > 0 ? list[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var list = new List<T>(); Collect(list, true, includeInactive); return list.ToArray(); }
		void Collect<T>(List<T> into, bool children, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(found, typeof(T), children, includeInactive);
			foreach (Component c in found)
				into.Add((T)(object)c);
		}

		void Collect(List<Component> into, Type type, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
					into.Add(c);
			if (children)
				foreach (Transform child in transform.children)
					child.gameObject.Collect(into, type, true, includeInactive);
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}
	}
}
