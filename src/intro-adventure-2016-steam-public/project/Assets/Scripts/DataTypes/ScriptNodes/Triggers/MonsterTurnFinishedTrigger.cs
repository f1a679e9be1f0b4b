/*
 * Starts an impulse each time a monster's end-of-turn event reaches it.
 */
using UnityEngine;
using System;

[Serializable]
public class MonsterTurnFinishedTrigger : ScriptTrigger {
	
	public override void MonsterEndCombatTurn()
	{
		Trigger();
	}
}
