using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Sets the serialized references a scene file would have set and the host did not: for each null field of a game
	/// component (public or [SerializeField], not [HideInInspector]) that names a component, the shared instance of that type
	/// if one was built (singletons, the menus of the UI controllers), else the nearest owner of that type, else a blank child
	/// GameObject carrying the component; GameObject fields get a blank child; prefab fields (see Blueprint.IsPrefabField)
	/// get a blank prefab asset. Breadth first, depth-limited. Gameplay types the game assigns at run time stay null.
	/// </summary>
	public sealed class Wiring
	{
		const int MaxDepth = 7;
		static readonly Assembly game = typeof(GameController).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		readonly List<Component> shared = new List<Component>();

		sealed class Item
		{
			public object Target;
			public GameObject Host;
			public Item Owner;
			public int Depth;
			/// <summary>"OwnerType.Field" the object was made for, to tell apart lists that hold different items.</summary>
			public string Via;
			public Component Component { get { return Target as Component; } }
		}

		/// <summary>Components that fields of their type elsewhere refer to instead of getting their own.</summary>
		public void Share(Component c) { if (c != null && !(c is Transform)) shared.Add(c); }

		/// <summary>Wires the component and everything it creates for it.</summary>
		public void Fill(Component c) { Fill(new List<Component> { c }); }

		public void Fill(IEnumerable<Component> roots)
		{
			var queue = new Queue<Item>();
			foreach (Component c in roots)
				queue.Enqueue(new Item { Target = c, Host = c.gameObject });
			while (queue.Count > 0)
			{
				Item item = queue.Dequeue();
				foreach (Item created in FillFields(item))
					queue.Enqueue(created);
			}
		}

		List<Item> FillFields(Item item)
		{
			var created = new List<Item>();
			Type ownerType = item.Target.GetType();
			foreach (FieldInfo f in FieldsOf(ownerType))
			{
				Type t = f.FieldType;
				object value = f.GetValue(item.Target);
				Type element = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
				if (element != null && IsReference(element))
				{
					int size = Blueprint.ArraySize(ownerType, f.Name);
					System.Collections.IList existing = value as System.Collections.IList;
					if (size == 0 || (existing != null && existing.Count >= size))
						continue;
					var items = new List<Object>();
					for (int i = 0; i < size; i++)
						items.Add(Make(item, ownerType, f.Name + i, f.Name, element, created));
					if (items.Contains(null))
						continue;
					System.Collections.IList filled = t.IsArray ? (System.Collections.IList)Array.CreateInstance(element, size) : (System.Collections.IList)Activator.CreateInstance(t);
					for (int i = 0; i < size; i++)
						if (t.IsArray)
							filled[i] = items[i];
						else
							filled.Add(items[i]);
					f.SetValue(item.Target, filled);
				}
				else if (t.IsArray && IsPlainClass(t.GetElementType()))
				{
					int size = Blueprint.ArraySize(ownerType, f.Name);
					Array array = value as Array;
					if (array == null || array.Length < size)
					{
						array = Array.CreateInstance(t.GetElementType(), size);
						for (int i = 0; i < size; i++)
							array.SetValue(Activator.CreateInstance(t.GetElementType(), true), i);
						f.SetValue(item.Target, array);
					}
					if (item.Depth < MaxDepth)
						foreach (object entry in array)
							if (entry != null)
								created.Add(new Item { Target = entry, Host = item.Host, Owner = item, Depth = item.Depth + 1 });
				}
				else if (IsPlainClass(t))
				{
					if (value == null)
						f.SetValue(item.Target, value = Activator.CreateInstance(t, true));
					if (item.Depth < MaxDepth)
						created.Add(new Item { Target = value, Host = item.Host, Owner = item, Depth = item.Depth + 1 });
				}
				else if (IsReference(t) && (Object)value == null)
				{
					Object made = Make(item, ownerType, f.Name, f.Name, t, created);
					if (made != null)
						f.SetValue(item.Target, made);
				}
			}
			return created;
		}

		/// <summary>The object a null reference of type t (field name) gets, or null to leave it.</summary>
		Object Make(Item owner, Type ownerType, string name, string fieldName, Type t, List<Item> created)
		{
			if (t == typeof(tk2dSpriteAnimation))
				return Art.Library;
			if (t == typeof(tk2dSpriteCollectionData))
				return Art.Collection;
			if (t == typeof(tk2dFontData))
				return Art.Font;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
				return t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null ? null : (Object)Activator.CreateInstance(t);
			if (t == typeof(GameObject) && Blueprint.IsSelf(ownerType, fieldName))
				return owner.Host;
			if (t == ownerType && owner.Component != null)
				return null;   // a link to a neighbouring piece of its kind (RopeBridge.LeftLink): the scene's, none on a lone piece
			if (t != typeof(GameObject) && t != typeof(Transform))
			{
				Component existing = owner.Component != null ? owner.Host.GetComponent(t) : null;
				if (existing == null)
					existing = Find(t);
				for (Item o = owner; existing == null && o != null; o = o.Owner)
					if (t.IsInstanceOfType(o.Target))
						existing = (Component)o.Target;
				if (existing != null)
					return existing;
				if (Blueprint.LeftNull(t) || Blueprint.IsSingleton(t) && !Blueprint.IsShared(ownerType, t))
					return null;
			}
			if (owner.Depth >= MaxDepth)
				return null;
			Type[] components = Blueprint.ComponentsFor(owner.Via, ownerType, fieldName, t);
			if (components == null)
				return null;
			Component paired = PairedSprite(owner.Target, fieldName, t) ?? PagedList(owner.Target, fieldName, t);
			if (paired != null)
				return Blueprint.Add(paired.gameObject, t);
			GameObject go;
			if (Blueprint.IsPrefabField(ownerType, fieldName))
			{
				go = EngineLoop.BuildAsset(() =>
				{
					GameObject asset = Blueprint.Build(name, components);
					Fill(asset.GetComponents<Component>());
					Blueprint.Finish(owner.Via, fieldName, asset);
					return asset;
				});
			}
			else
			{
				go = Blueprint.Build(name, components);
				go.transform.SetParent(Parent(owner, ownerType, fieldName, created).transform, false);
				foreach (Component c in go.GetComponents<Component>())
					if (!(c is Transform))
						created.Add(new Item { Target = c, Host = go, Owner = owner, Depth = owner.Depth + 1, Via = ownerType.Name + "." + fieldName });
				if (Blueprint.IsShared(ownerType, t))
					Share(go.GetComponent(t));
			}
			if (t == typeof(GameObject))
				return go;
			if (t == typeof(Transform))
				return go.transform;
			return go.GetComponent(t);
		}

		/// <summary>Where a new part of the owner goes: under the owner's root (Blueprint.RootField; made first if still unset), else
		/// on the owner's object.</summary>
		GameObject Parent(Item owner, Type ownerType, string fieldName, List<Item> created)
		{
			string root = Blueprint.RootField(ownerType);
			if (root == null || root == fieldName)
				return owner.Host;
			FieldInfo f = ownerType.GetField(root);
			var go = (GameObject)f.GetValue(owner.Target);
			if (go == null)
			{
				go = (GameObject)Make(owner, ownerType, root, root, typeof(GameObject), created);
				f.SetValue(owner.Target, go);
			}
			return go;
		}

		/// <summary>An animator field goes on the object of its sprite field (XAnimator beside XSprite), as tk2d sets them up.</summary>
		static Component PairedSprite(object owner, string fieldName, Type t)
		{
			if (t != typeof(tk2dSpriteAnimator) || !fieldName.EndsWith("Animator", StringComparison.Ordinal))
				return null;
			string spriteField = fieldName.Substring(0, fieldName.Length - "Animator".Length) + "Sprite";
			foreach (FieldInfo f in FieldsOf(owner.GetType()))
				if (f.Name == spriteField && typeof(tk2dBaseSprite).IsAssignableFrom(f.FieldType))
				{
					var sprite = (Component)f.GetValue(owner);
					return sprite != null && sprite.GetComponent<tk2dSpriteAnimator>() == null ? sprite : null;
				}
			return null;
		}

		/// <summary>A paged list goes on the object of the list it pages (PagedX beside the owner's MenuList X): it pages its own list.</summary>
		static Component PagedList(object owner, string fieldName, Type t)
		{
			if (t != typeof(PagedMenuList) || !fieldName.StartsWith("Paged", StringComparison.Ordinal))
				return null;
			foreach (FieldInfo f in FieldsOf(owner.GetType()))
				if (f.Name == Blueprint.PagedListField(owner.GetType(), fieldName) && f.FieldType == typeof(MenuList))
				{
					var list = (Component)f.GetValue(owner);
					return list != null && list.GetComponent<PagedMenuList>() == null ? list : null;
				}
			return null;
		}

		Component Find(Type t)
		{
			foreach (Component c in shared)
				if (c != null && c.GetType() == t)
					return c;
			foreach (Component c in shared)
				if (c != null && t.IsInstanceOfType(c))
					return c;
			return null;
		}

		static bool IsReference(Type t) { return typeof(Object).IsAssignableFrom(t); }

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		/// <summary>A [Serializable] class of the game (a nested record of fields, e.g. a summary's parts).</summary>
		static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.Assembly == game && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		/// <summary>The fields a scene file sets: public or [SerializeField], not static, readonly, [NonSerialized] or [HideInInspector].</summary>
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
				return fields;
			var list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized
						&& !f.IsDefined(typeof(HideInInspector), false))
						list.Add(f);
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}
	}
}
