/*
 * Starts an impulse when combat ends, leaving by slot 0 after a win and by slot 1 after a loss.
 * The result is stored before Trigger, so GetImpulseConnectionIndex sees it.
 */
using UnityEngine;
using System;

[Serializable]
public class FinishCombatTrigger : ScriptTrigger {
	
	public override int ConnectionSlots { 

		get {
			return 2;
		}
	}
	
	private bool wonCombat;
	
	public override int GetImpulseConnectionIndex()
	{
		return wonCombat ? 0 : 1;
	}
	
	public override void FinishCombat(bool wonCombat)
	{
		this.wonCombat = wonCombat;
		Trigger();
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
}
