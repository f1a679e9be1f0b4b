/*
 * Serializes MapData as its scene name only and resolves it on load through
 * WorldData.GetMapDataBySceneName; WorldData must be assigned before deserializing.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class MapDataSerializationSurrogate : ISerializationSurrogate
{
    public WorldData WorldData
    {
        get; set;
    }

    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
        MapData mapData = (MapData)obj;
        info.AddValue("SceneName", mapData.SceneName);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        string sceneName = (string)info.GetValue("SceneName", typeof(string));
        return WorldData.GetMapDataBySceneName(sceneName);
    }
}
