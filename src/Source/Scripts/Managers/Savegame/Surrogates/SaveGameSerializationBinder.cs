using System;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>Lets a save file name only the types that a save game is made of: the game's own and the engine's, and the
/// primitives, strings and generic collections of the core library; any other type is refused before it is made.</summary>
public class SaveGameSerializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = Assembly.Load(assemblyName).GetType(typeName, true);
		if (!IsSaveGameType(type))
		{
			throw new SerializationException("A save game holds no " + type.FullName);
		}
		return type;
	}

	private static bool IsSaveGameType(Type type)
	{
		if (type.HasElementType)
		{
			return IsSaveGameType(type.GetElementType());
		}
		foreach (Type argument in type.GetGenericArguments())
		{
			if (!IsSaveGameType(argument))
			{
				return false;
			}
		}
		if (type.Assembly == typeof(SaveGameData).Assembly || type.Assembly == typeof(Vector3).Assembly)
		{
			return true;
		}
		return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Namespace == "System.Collections.Generic";
	}
}
