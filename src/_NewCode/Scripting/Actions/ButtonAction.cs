/*
 * Shows the player's button tooltip for InputType and finishes at once, without waiting.
 */
using UnityEngine;

public class ButtonTooltipAction : ScriptAction
{
	public EInputType InputType;

	protected AnimElement instance;

	public override void StartNode(ScriptImpulse impulse)
	{
		PlayerController.Instance.SetButtonTooltip(InputType);
		Finish();
	}
}
