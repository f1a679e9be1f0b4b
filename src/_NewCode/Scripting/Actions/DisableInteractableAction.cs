/*
 * Sets the Disabled flag of the Interactable on the given object, or on the script owner when none
 * is given, then finishes immediately.
 */
using UnityEngine;

public class DisableInteractableAction: ScriptAction
{
	public bool Disable = true;
	public GameObject Interactable;

	public override void StartNode(ScriptImpulse impulse)
	{
		Debug.Log("InteractableAction Disable: " + Disable);

		if (Interactable != null)
		{
			Interactable.GetComponent<Interactable>().Disabled = Disable;
		}
		else
		{
			ScriptOwner.GetComponent<Interactable>().Disabled = Disable;
		}
		
		Finish();
	}
}
