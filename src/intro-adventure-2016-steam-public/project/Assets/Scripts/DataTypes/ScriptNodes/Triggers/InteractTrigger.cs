/*
 * Makes its owner interactable and starts an impulse on each interaction, returning that impulse.
 */
using UnityEngine;

[System.Serializable]
public class InteractTrigger : ScriptTrigger {
	
	public override ScriptImpulse Interact()
	{
		return Trigger();
	}
	
	public override bool CanInteract()
	{
		return true;
	}
}
