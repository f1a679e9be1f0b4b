/*
 * Interacts with a referenced Interactable. If that object's ScriptOwner started an impulse from
 * the interaction, this node waits until that impulse ends; otherwise it finishes at once.
 */
using UnityEngine;

public class TriggerInteractableAction : ScriptAction {
	
	public Interactable interactable;
	
	protected ScriptImpulse triggeredImpulse;
	
	public override void StartNode(ScriptImpulse impulse) {
		
		if (interactable != null)
		{
			interactable.Interact();
			ScriptOwner scriptOwner = interactable.GetComponent<ScriptOwner>();
			if (scriptOwner != null && scriptOwner.InteractTriggeredImpulse != null)
			{
				triggeredImpulse = scriptOwner.InteractTriggeredImpulse;
			}
			else
			{
				Finish();
			}
		}
	}
	
	public override void Update()
	{
		if (triggeredImpulse.IsFinished())
		{
			Finish();
		}
	}
}
