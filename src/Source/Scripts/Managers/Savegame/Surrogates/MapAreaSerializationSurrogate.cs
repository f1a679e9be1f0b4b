/*
 * Serializes a MapArea as its GameObject name and, on load, returns the MapArea on the prefab
 * loaded from Resources at MapAreas/<name>, so the name must match that prefab.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class MapAreaSerializationSurrogate : ISerializationSurrogate
{
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		MapArea myObject = (MapArea)obj;
		string prefabName = myObject.gameObject.name; ;
		info.AddValue("prefabName", prefabName);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		string prefabName = (string)info.GetValue("prefabName", typeof(string));
		return Resources.Load<GameObject>("MapAreas/" + prefabName).GetComponent<MapArea>();
	}
}
