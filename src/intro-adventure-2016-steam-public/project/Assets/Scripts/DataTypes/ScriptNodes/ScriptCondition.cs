/*
 * Base for two-way condition nodes: slot 0 is taken when EvaluateCondition holds, and slot 1
 * otherwise.
 */
using UnityEngine;

[System.Serializable]
public abstract class ScriptCondition : ScriptNode {
	
	/// <summary>
	/// The slot chosen by the last Evaluate; ScriptImpulse reads it to pick the next nodes.
	/// </summary>
	protected int connectionIndex;
	
	protected abstract bool EvaluateCondition();
	
	public override bool IsFinished()
	{
		return true;
	}
	
	public override bool Evaluate()
	{
		if (EvaluateCondition())
		{
			connectionIndex = 0;
			return true;
		}
		
		// If the test fails and slot 1 has no targets, returning false makes the impulse drop this
		// node and either end or fall back to its selector.
		if (GetConnections(1).Count > 0)
		{
			connectionIndex = 1;
			return true;
		}
		
		return false;
	}
	
	public override int ConnectionSlots { 
		
		get {
			return 2;
		}
	}
	
	public override Color GetConnectionColor(int connectionSlot)
	{
		if (connectionSlot == 0)
		{
			return new Color(0, 1, 0.5f);
		}
		else
		{
			return new Color(1, 0.3f, 0);
		}
	}
	
	public override int GetImpulseConnectionIndex()
	{
		return connectionIndex;
	}
}
