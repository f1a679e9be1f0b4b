/*
 * Round-robin branch: each pass leaves through the current slot, then FinishNode advances it, so
 * with 3 slots successive passes use slots 0, 1, 2, 0. All impulses share this counter.
 */
using UnityEngine;

[System.Serializable]
public class ScriptSwitch : ScriptNode {
	
	public int ConnectionsCount = 2;
	
	protected int currentOutConnection;

	public override int ConnectionSlots { 
		
		get {
			return ConnectionsCount;
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse) {
		
		currentOutConnection = (currentOutConnection + 1) % ConnectionsCount;
	}
	
	public override bool IsFinished()
	{
		return true;
	}
	
	public override int GetImpulseConnectionIndex()
	{
		return currentOutConnection;
	}
}
