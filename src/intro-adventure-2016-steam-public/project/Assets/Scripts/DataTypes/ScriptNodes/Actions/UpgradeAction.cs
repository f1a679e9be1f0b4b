/*
 * Opens the upgrade menu and finishes immediately, without waiting for it to close.
 */
using UnityEngine;
using System;

[Serializable]
public class UpgradeAction : ScriptAction {
	
	public override void StartNode(ScriptImpulse impulse) {

		// Open UpgradeMenu
		UIController.Instance.UpgradeMenu.Open();
		Finish();
	}
}
