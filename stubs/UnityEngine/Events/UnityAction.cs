// Stand-in for the Unity engine: UnityAction, the callbacks UnityEvents call.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
}
