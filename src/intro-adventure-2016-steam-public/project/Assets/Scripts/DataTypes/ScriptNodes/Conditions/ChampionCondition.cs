/*
 * Passes when the kill record for the referenced champion's Monster matches Defeated. Champion
 * must be assigned.
 */
using UnityEngine;
using System;

[Serializable]
public class ChampionCondition : ScriptCondition {
	
	public GameObject Champion;
	
	public bool Defeated = true;
	
	protected override bool EvaluateCondition()
	{
		bool result = ProgressManager.Instance.WasChampionKilled(Champion.GetComponent<Monster>());
		return Defeated == result;
	}
}
