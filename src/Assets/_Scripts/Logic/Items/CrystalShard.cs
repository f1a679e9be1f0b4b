/*
 * Lets the player teleport out of the current scene after confirming a popup. Use shows a
 * confirm/cancel request wired to ConfirmOpen and CancelOpen, and no target is needed. On confirm
 * it closes the inventory and base menus, cancels the follower's explore action, fades to black
 * and shows the saving sign. It then adjusts progress flags and starts a scene change, either to
 * TeleportSceneName or, when the special-handling conditions hold, to SpecialHandlingTargetScene.
 * One shard is removed afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CrystalShard : Consumable
{
	public override bool NeedsTarget
	{
		get
		{
			return false;
		}
	}

	public override void Use()
	{
		PopupController.Instance.ShowRequest(this.GetName(), Utils.LOCA("Teleport back to Keeper's Stronghold?", ELoca.UI), new PopupController.PopupDelegate(this.ConfirmOpen), 
            new PopupController.PopupDelegate(this.CancelOpen), false);
	}

	protected void ConfirmOpen()
	{
		UIController.Instance.IngameMenu.Inventory.Close();
		UIController.Instance.IngameMenu.BaseMenu.Close();
		PlayerController.Instance.Follower.CancelExploreAction();
		OverlayController.Instance.StartFadeOut(Color.black, 0.2f);
		UIController.Instance.ShowSavingSign();
        
		// A positive WestCatacombWall5 counter is reset to 0 unless both listed flags are true.
		if (ProgressManager.Instance.GetInt("WestCatacombWall5") > 0)
		{
			if (!ProgressManager.Instance.GetBool("UWWC1SlidingGate") || !ProgressManager.Instance.GetBool("UnderworldJuliaEvent"))
			{
				ProgressManager.Instance.SetInt("WestCatacombWall5", 0);
			}
		}
        
        
		// Special handling needs all three: the VariableCondition counter above 0, the
		// EndSpecialHandlingBool flag still false, and the current scene in SpecialHandlingScenes.
		if (ProgressManager.Instance.GetInt(this.VariableCondition) > 0 && !ProgressManager.Instance.GetBool(this.EndSpecialHandlingBool) 
            && this.SpecialHandlingScenes.Contains(GameController.Instance.CurrentSceneName))
		{
			// The flag is set before the scripted scene change starts. Otherwise a normal Teleport
			// change to TeleportSceneName is used.
			ProgressManager.Instance.SetBool(this.SpecialHandlingBool, true);
			GameController.Instance.StartSceneChange(this.SpecialHandlingTargetScene, PlayerController.Instance.Physics.PhysObject.RealPosition, 
                GameController.SceneChangeType.ScriptedSceneChange, 0.3f, string.Empty, false);
		}
		else
		{
			GameController.Instance.StartSceneChange(this.TeleportSceneName, PlayerController.Instance.Physics.PhysObject.RealPosition, 
                GameController.SceneChangeType.Teleport, 0.3f, string.Empty, false);
		}
		// One unit is removed only after the scene change has been started, whichever branch ran.
		PlayerController.Instance.Inventory.RemoveItem(this, 1, 0);
	}

	protected void CancelOpen()
	{
		// Cancelling takes the inventory out of its pending consumable action without using the
		// item.
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}

	public AudioClip SFXTeleport;

	public string TeleportSceneName;

	public List<string> SpecialHandlingScenes;

	public string SpecialHandlingBool;

	public string VariableCondition;

	public string EndSpecialHandlingBool;

	public string SpecialHandlingTargetScene;
}
