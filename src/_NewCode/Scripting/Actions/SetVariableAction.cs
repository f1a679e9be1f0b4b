/*
 * Applies an arithmetic step to a saved integer: reads it, combines it with Value, writes it back
 * and finishes.
 */
using System;
using UnityEngine;

public class SetVariableAction : ScriptAction
{
	public enum VariableAction
	{
		Set,
		Add,
		Subtract,
		Multiply,
		Divide,
	}

	public string VariableName;
	public VariableAction Action;
	public int Value;

	public override void StartNode(ScriptImpulse impulse)
	{
		int val = ProgressManager.Instance.GetInt(VariableName);

		// With a stored 10 and a Value of 3: Set gives 3, Add 13, Subtract 7, Multiply 30 and
		// Divide 3, since int division truncates.
		switch (Action)
		{
			case VariableAction.Set:
				val = Value;
				break;
			case VariableAction.Add:
				val += Value;
				break;
			case VariableAction.Subtract:
				val -= Value;
				break;
			case VariableAction.Multiply:
				val *= Value;
				break;
			case VariableAction.Divide:
				val /= Value;
				break;
		}

		ProgressManager.Instance.SetInt(VariableName, val);

		Finish();
	}
}
