/*
 * Lets .NET serialization store a Unity Vector2 as two named floats, "x" and "y", and rebuild it
 * from them. SetObjectData fills a copy of the boxed struct and returns that copy.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class Vector2SerializationSurrogate : ISerializationSurrogate {
	public void GetObjectData (System.Object obj, SerializationInfo info, StreamingContext context) 
	{
		Vector2 v = (Vector2) obj;
		info.AddValue ("x", v.x);
		info.AddValue ("y", v.y);
	}
	
	public System.Object SetObjectData (System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) 
	{
		Vector2 v = (Vector2) obj;
		v.x = (float) info.GetValue ("x", typeof(float));
		v.y = (float) info.GetValue ("y", typeof(float));
		obj = v;
		return obj;
	}
}
