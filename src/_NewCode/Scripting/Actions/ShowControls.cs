/*
 * Opens the controls popup of the chosen type and finishes only when it closes.
 */
using UnityEngine;

public class ShowControlsAction : ScriptAction {
	
	public ButtonPopup.PopupType type;

	public override void StartNode(ScriptImpulse impulse)
	{
		UIController.Instance.ButtonPopup.Open(type, PopupClosed);
	}

	private void PopupClosed()
	{
		Finish();
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
