/*
 * Base for conditions that compare a float, read by the subclass, against CompareValue using the
 * selected Operation. Subclasses call EvaluateOperation from their EvaluateCondition.
 */
using System;
using UnityEngine;

[System.Serializable]
public abstract class ArithmeticCondition : ScriptCondition {
	
	public ArithmeticOperation Operation;
	public float CompareValue = 0;
	
	public enum ArithmeticOperation {
		
		Equal,
		Greater,
		Lower,
		GreaterEqual,
		LowerEqual,
		Not
	}
	
	/// <summary>
	/// Equal and Not use exact float comparison, so 2.9999 is not Equal to 3. An enum value with no
	/// case yields false.
	/// </summary>
	protected bool EvaluateOperation(float value)
	{
		switch (Operation)
		{
			case ArithmeticOperation.Equal :
			return value == CompareValue;
			
			case ArithmeticOperation.Greater :
			return value > CompareValue;
			
			case ArithmeticOperation.Lower :
			return value < CompareValue;
			
			case ArithmeticOperation.GreaterEqual :
			return value >= CompareValue;
			
			case ArithmeticOperation.LowerEqual :
			return value <= CompareValue;
			
			case ArithmeticOperation.Not :
			return value != CompareValue;
			
			default :
			return false;
		}
	}
}
