/*
 * Tries its output slots in order and registers itself as the impulse's fail callback. When a
 * downstream condition fails, the impulse returns here and moves to the next slot. With 2 slots, a
 * second failure sets the index to 2, clears the callback, and Evaluate fails.
 */
using UnityEngine;

[System.Serializable]
public class ScriptSelector : ScriptNode {
	
	public int ConnectionsCount = 2;
	
	protected int currentOutConnection;

	public override int ConnectionSlots { 
		
		get {
			return ConnectionsCount;
		}
	}
	
	public override void StartNode(ScriptImpulse impulse) {
		
		impulse.CallbackOnFail = this;
		currentOutConnection = 0;
	}
	
	public override bool Evaluate()
	{
		return currentOutConnection < ConnectionsCount;
	}
	
	public override bool IsFinished()
	{
		return true;
	}
	
	public override int GetImpulseConnectionIndex()
	{
		return currentOutConnection;
	}
	
	public override void ImpulseFailedCallback(ScriptImpulse impulse)
	{
		currentOutConnection++;
		impulse.CurrentNode = this;
		
		if (currentOutConnection >= ConnectionsCount)
		{
			impulse.CallbackOnFail = null;
		}
	}
}
