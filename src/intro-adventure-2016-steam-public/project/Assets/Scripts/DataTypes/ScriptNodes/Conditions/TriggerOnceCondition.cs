/*
 * Passes only once, recording a progress flag keyed by this node's ID. After that, new impulses
 * start only if slot 1 is wired, so that they take the fail branch.
 */
using UnityEngine;
using System;

[Serializable]
public class TriggerOnceCondition : ScriptCondition {
	
	protected override bool EvaluateCondition()
	{
		if (!ProgressManager.Instance.GetBool("TriggerOnce" + ID))
		{
			ProgressManager.Instance.SetBool("TriggerOnce" + ID, true);
			return true;
		}
		
		return false;
	}
	
	public override bool ShouldStartImpulse()
	{
		return !ProgressManager.Instance.GetBool("TriggerOnce" + ID) || GetConnections(1).Count > 0;
	}
}
