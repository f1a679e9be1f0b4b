// Stand-in for the Unity engine: UnityEvent, a list of callbacks invoked together. The game only invokes it; its listeners
// would be set in the editor, so here it has none.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		public void Invoke() { }
	}
}
