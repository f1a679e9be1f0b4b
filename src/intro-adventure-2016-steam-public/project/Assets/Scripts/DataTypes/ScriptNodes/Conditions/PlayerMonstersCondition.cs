/*
 * Depending on Condition, compares either the player's total monster count or the result of
 * GetHighestHatchableLevel against CompareValue. An unhandled selection fails.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerMonstersCondition : ArithmeticCondition {
	
	public ConditionType Condition;
	
	public enum ConditionType {
		
		Count,
		HighestLevel
	}
	
	protected override bool EvaluateCondition()
	{
		switch (Condition)
		{
			case ConditionType.Count :

			return EvaluateOperation(PlayerController.Instance.Monsters.TotalCount);

			case ConditionType.HighestLevel :

			return EvaluateOperation(PlayerController.Instance.Monsters.GetHighestHatchableLevel());
		}
		
		return false;
	}
}
