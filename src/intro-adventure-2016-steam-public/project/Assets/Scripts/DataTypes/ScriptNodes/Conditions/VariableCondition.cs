/*
 * Compares the integer progress variable named VariableName against CompareValue using the
 * selected operation.
 */
using UnityEngine;

[System.Serializable]
public class VariableCondition : ArithmeticCondition {
	
	public string VariableName;
	
	protected override bool EvaluateCondition()
	{
		return EvaluateOperation(ProgressManager.Instance.GetInt(VariableName));
	}
}
