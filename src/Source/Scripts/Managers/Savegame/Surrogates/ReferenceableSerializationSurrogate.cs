/*
 * Serializes a Referenceable as its integer ID and resolves it on load through
 * WorldData.GetReferenceable; WorldData must be set beforehand.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class ReferenceableSerializationSurrogate : ISerializationSurrogate
{
	public WorldData WorldData
	{
		get; set;
	}

	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Referenceable myObject = (Referenceable)obj;
		info.AddValue("ID", myObject.ID);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		int id = (int)info.GetValue("ID", typeof(int));
		return WorldData.GetReferenceable(id);
	}
}
