/*
 * Writes a progress flag: its stored value inverted when SwitchPreviousValue is set, otherwise
 * SetTrue, which is ignored while switching. Finishes at once.
 */
using UnityEngine;

public class SetBoolAction : ScriptAction
{
	public string VariableName;
	public bool SetTrue = true;
	public bool SwitchPreviousValue;
	
	public override void StartNode(ScriptImpulse impulse)
	{
		if (SwitchPreviousValue)
		{
			ProgressManager.Instance.SetBool(VariableName, ! ProgressManager.Instance.GetBool(VariableName));
		}
		else
		{
			ProgressManager.Instance.SetBool(VariableName, SetTrue);
		}
		
		Finish();
	}
}
