/*
 * Starts an impulse when the combat screen start event reaches it.
 */
using UnityEngine;

[System.Serializable]
public class StartCombatScreenTrigger : ScriptTrigger {
	
	public override void StartCombatScreen()
	{
		Trigger();
	}
}
