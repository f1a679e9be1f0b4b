using System;
using System.Reflection;

namespace Host
{
	/// <summary>Sets a [SerializeField] non-public field as a scene file does.</summary>
	public static class Fields
	{
		public static void Set(object target, string name, object value)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}
	}
}
