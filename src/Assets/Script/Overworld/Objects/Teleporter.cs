/*
 * Interact switches to the in-game menu, hides the minimap and opens the map in teleport mode.
 * AppearAfterSceneChange fades in, places the player on the teleporter with z at 0, and points the
 * camera at the map and player. It then lifts the player out of any ground they overlap.
 */
using UnityEngine;

class Teleporter : Interactable 
{
	public override void Interact() 
	{
        GameStateManager.Instance.SetState(GameStateManager.GameStates.IngameMenu);
        UIController.Instance.Minimap.Hide(true);
        UIController.Instance.IngameMenu.Map.Open( MapMenu.EOpenType.Teleporting );
	}

	public void AppearAfterSceneChange()
	{
        OverlayController.Instance.StartFadeIn(Color.black, 0.2f);
        Vector3 pos = transform.position;
        pos.z = 0;
        PlayerController.Instance.Physics.SetPlayerPosition(pos);
        CameraController.Instance.AssignMap();
        CameraController.Instance.FocusPlayer();
        // Each pass raises the player by one unit. A player overlapping five units of ground ends
        // five units higher.
        while (PlayerController.Instance.Physics.PhysObject.CheckGroundCollision())
        {
            pos.y++;
            PlayerController.Instance.Physics.SetPlayerPosition(pos);
        }
	}

	public override bool ConsumesInteraction() 
	{
        return true;
    }
}
