/*
 * Passes when the named progress flag equals IsSet, so setting IsSet to false checks that the flag
 * reads false.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BoolCondition : ScriptCondition {
	
	public string VariableName;
	public bool IsSet = true;
	
	protected override bool EvaluateCondition()
	{
		return ProgressManager.Instance.GetBool(VariableName) == IsSet;
	}
}
