/*
 * Component with an ID, initially -1, and an overridable Initialize hook.
 */
using UnityEngine;

public class Referenceable : MonoBehaviour {
	
	[ReadOnly]
	public int ID = -1;

	public virtual void Initialize() {

	}
}
