/*
 * Base for event-started nodes, which never start impulses in the per-frame loop. Trigger creates
 * an impulse here and steps it once immediately.
 */
using UnityEngine;

[System.Serializable]
public abstract class ScriptTrigger : ScriptNode {
	
	public override bool IsFinished()
	{
		return true;
	}
	
	public override bool ShouldStartImpulse()
	{
		return false;
	}
	
	public ScriptImpulse Trigger(bool evaluationalImpulse = false)
	{
		ScriptImpulse impulse = ScriptOwner.CreateImpulse(this, this, evaluationalImpulse);
		ScriptOwner.UpdateImpulse(impulse);
		return impulse;
	}
}
