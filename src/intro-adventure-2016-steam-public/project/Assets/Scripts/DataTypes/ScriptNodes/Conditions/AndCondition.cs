/*
 * Acts as a join. It counts how many connections in the owner's graph lead into it, and Evaluate
 * passes only once that many impulses have arrived, so earlier impulses fail Evaluate and end
 * here.
 */
using UnityEngine;

[System.Serializable]
public class AndCondition : ScriptCondition {
	
	protected int inputCount;
	protected int inputsReceived;
	
	public override int ConnectionSlots { 
		
		get {
			return 1;
		}
	}
	
	public override Color GetConnectionColor(int connectionSlot)
	{
		return Color.white;
	}
	
	public override void StartNode(ScriptImpulse impulse)
	{
		// The incoming count is computed on the first arrival and then cached; a node listed twice
		// in one slot counts twice.
		if (inputCount == 0)
		{
			foreach(ScriptNode node in impulse.ScriptOwner.Nodes) {
				
				foreach(ConnectionSlot connectionSlot in node.Connections) {
					
					foreach(ScriptNode connectedNode in connectionSlot.Connections) {
						
						if (connectedNode == this)
						{
							inputCount++;
						}
					}
				}
			}
		}
		
		// Starts a new round after a full one: with 3 inputs, the fourth arrival resets the count
		// to 0 and then increments it to 1.
		if (inputsReceived >= inputCount)
		{
			inputsReceived = 0;
		}
		
		inputsReceived++;
	}
	
	protected override bool EvaluateCondition()
	{
		return true;
	}
	
	public override bool Evaluate()
	{
		return inputsReceived >= inputCount;
	}
	
	public override bool IsFinished()
	{
		return true;
	}
}
