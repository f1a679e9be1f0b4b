/*
 * Opens the monster army UI for the script owner's NPC and finishes at once.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterArmyAction : ScriptAction
{
	public override void StartNode(ScriptImpulse impulse)
	{
		UIController.Instance.MonsterArmy.Open(ScriptOwner.GetComponent<NPC>());
		Finish();
	}
}
