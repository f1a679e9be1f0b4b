/*
 * Passes when the player's gender equals the selected Gender.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerGenderCondition : ScriptCondition {
	
	public EGender Gender;
	
	protected override bool EvaluateCondition()
	{
		return PlayerController.Instance.Gender == Gender;
	}
}
