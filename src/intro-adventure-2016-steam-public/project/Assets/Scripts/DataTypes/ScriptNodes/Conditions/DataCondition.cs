/*
 * Compares a value derived from game data against CompareValue; here only the number of champions
 * required for the next rank. Any other selection fails.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DataCondition : ArithmeticCondition {
	
	public ConditionType Condition;
	
	public enum ConditionType {
		
		ChampionRequiredForNextRank
	}
	
	protected override bool EvaluateCondition()
	{
		switch (Condition)
		{
			case ConditionType.ChampionRequiredForNextRank :

			return EvaluateOperation(PlayerController.Instance.Rank.GetChampionsRequiredForNextRank());
		}
		
		return false;
	}
}
