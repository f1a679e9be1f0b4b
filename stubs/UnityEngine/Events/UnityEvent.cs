// Stand-in for the Unity engine: UnityEvent, a list of callbacks invoked together (listeners added at run time are not copied by Instantiate).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		UnityAction calls;

		public void AddListener(UnityAction call) { calls += call; }
		public void RemoveListener(UnityAction call) { calls -= call; }
		public void RemoveAllListeners() { calls = null; }
		public void Invoke() { if (calls != null) calls(); }
	}
}
