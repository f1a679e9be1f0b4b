/*
 * Stores a Unity Vector3 for .NET serialization as three named floats, "x", "y" and "z", and reads
 * them back.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class Vector3SerializationSurrogate : ISerializationSurrogate {
	public void GetObjectData (System.Object obj, SerializationInfo info, StreamingContext context) 
	{
		Vector3 v = (Vector3) obj;
		info.AddValue ("x", v.x);
		info.AddValue ("y", v.y);
		info.AddValue ("z", v.z);
	}
	
	public System.Object SetObjectData (System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) 
	{
		Vector3 v = (Vector3) obj;
		v.x = (float) info.GetValue ("x", typeof(float));
		v.y = (float) info.GetValue ("y", typeof(float));
		v.z = (float) info.GetValue ("z", typeof(float));
		// v is an unboxed copy of obj, so obj is reboxed from it here. The caller gets the
		// restored vector only through the return value.
		obj = v;
		return obj;
	}
}
