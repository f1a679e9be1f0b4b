// Stand-in for the Unity engine: PropertyAttribute, the base of attributes that change how a field shows in the inspector (no effect here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
