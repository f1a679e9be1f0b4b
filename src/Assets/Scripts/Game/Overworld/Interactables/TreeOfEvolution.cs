/*
 * Opens the evolve menu after an intro popup, but only when the player holds at least one Catalyst
 * item.
 */
using UnityEngine;

public class TreeOfEvolution : Interactable
{
	public override string GetInteractTitle() { return Utils.LOCA("Evolve", ELoca.UI); }
	public override bool ConsumesInteraction() { return true; }

	public override void Interact()
	{
		PopupController.Instance.ShowMessage("Tree of Evolution", "Present a {Catalyst} at the {Tree of Evolution} to change the form of one of your Monsters.", ConfirmStartMessage);
	}

	/// <summary>
	/// Runs as the popup's confirm callback, so the catalyst check happens after the message is
	/// closed.
	/// </summary>
	private void ConfirmStartMessage()
	{
		if (PlayerController.Instance.Inventory.Catalysts.Count > 0)
		{
			UIController.Instance.EvolveMenu.Open();
		}
		else
		{
			PopupController.Instance.ShowMessage("Tree of Evolution", "You have no {Catalyst} items.");
		}
	}
}
