/*
 * Trigger that carries mission data. HasAnyViableNodes runs an evaluational impulse, which reports
 * whether conditions and selectors lead to any action node.
 */
using UnityEngine;

[System.Serializable]
public class MissionTrigger : ScriptTrigger {
	
	public string MissionTitle = string.Empty;
	public bool IsPrimary = true;
	public int Order;
	
	protected bool failedCallback;
	
	public bool HasAnyViableNodes()
	{
		return Trigger(true).FoundAction;
	}
	
	public override void ImpulseFailedCallback(ScriptImpulse impulse)
	{
		failedCallback = true;
	}
}
