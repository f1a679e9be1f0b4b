// Stand-in for the Unity engine: MonoBehaviour, the base of game scripts (lifecycle messages come from EngineLoop; coroutines).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		/// <summary>Runs the routine now up to its first yield, then once per frame after Update (see EngineLoop).</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
	}
}
