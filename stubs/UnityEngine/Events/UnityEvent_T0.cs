// Stand-in for the Unity engine: UnityEvent<T0>, a list of one-argument callbacks invoked together.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEvent<T0>
	{
		UnityAction<T0> calls;

		public void AddListener(UnityAction<T0> call) { calls += call; }
		public void RemoveAllListeners() { calls = null; }
		public void Invoke(T0 arg0) { if (calls != null) calls(arg0); }
	}
}
