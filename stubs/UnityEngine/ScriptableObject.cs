// Stand-in for the Unity engine: ScriptableObject, a data asset that is not attached to a GameObject (the host creates them with new).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		protected ScriptableObject() { Cloner.FillSerializedDefaults(this); }
	}
}
