/*
 * Shows a trade choice popup when the node starts and acts on the confirmed index: 0 opens the
 * trade menu for buying and 1 for selling. In one named scene an extra dialogue option is inserted
 * at index 2, which opens a fixed dialogue line. The node finishes as soon as a choice is
 * confirmed, without waiting for the menu or dialogue to close.
 */
using UnityEngine;
using System;

[Serializable]
public class TradeAction : ScriptAction {
	
	public int PreselectIndex = 0;
	
	public override void StartNode(ScriptImpulse impulse = null) {
		
		if (GameController.Instance.CurrentSceneName == "MountainPath_Center3")
		{
			MultiChoicePopup.Instance.Open(true, OnPopupConfirmed, Utils.LOCA("Trade", ELoca.UI), PreselectIndex, new string[] { Utils.LOCA("Buy", ELoca.UI), Utils.LOCA("Sell", ELoca.UI), Utils.LOCA("Old Buran?", ELoca.Dialogue), Utils.LOCA("Cancel", ELoca.UI) });
		}
		else
		{
			MultiChoicePopup.Instance.Open(true, OnPopupConfirmed, Utils.LOCA("Trade", ELoca.UI), PreselectIndex, new string[] { Utils.LOCA("Buy", ELoca.UI), Utils.LOCA("Sell", ELoca.UI), Utils.LOCA("Cancel", ELoca.UI) });
		}
	}
	
	protected void OnPopupConfirmed(int selection) {
		
		Finish();
		// Reset so the next start highlights the first option again.
		PreselectIndex = 0;
		
		// Open ShopMenu
		if (selection == 0 || selection == 1)
		{
			UIController.Instance.TradeMenu.Open(ScriptOwner.gameObject, selection == 1);
		}
		
		if (selection == 2 && GameController.Instance.CurrentSceneName == "MountainPath_Center3")
		{
			DialogueView.Instance.Open(ScriptOwner.GetComponent<NPC>(), Utils.LOCA("Old Buran? You can find him heading further west.", ELoca.Dialogue), string.Empty, null);
		}
	}
}
