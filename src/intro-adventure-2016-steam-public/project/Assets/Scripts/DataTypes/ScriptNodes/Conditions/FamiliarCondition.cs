/*
 * Passes when the player's current familiar monster has the selected familiar type.
 */
using UnityEngine;
using System;

[Serializable]
public class FamiliarCondition : ScriptCondition {
	
	public EFamiliar Familiar;
	
	protected override bool EvaluateCondition()
	{
		return PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType == Familiar;
	}
}
