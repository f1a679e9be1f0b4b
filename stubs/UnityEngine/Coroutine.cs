// Stand-in for the Unity engine: Coroutine, a running routine started by MonoBehaviour.StartCoroutine (driven by EngineLoop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutine waitingFor;
		internal bool finished;
		internal int lastStep;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}
}
