/*
 * Registers this object as the player's respawn point when the player touches it. On Start, it
 * registers again when the player's stored respawner ID equals this object's ID, so the stored ID
 * reconnects to the live object.
 */
using UnityEngine;

public class PlayerRespawner : Interactable
{

    public override void PlayerContact()
    {
        PlayerController.Instance.RegisteredPlayerRespawner = gameObject;
    }

    public override bool CanInteract()
    {
        return false;
    }

    protected override void Start()
    {
        base.Start();

        // Without a GameController, only the base setup runs.
        if( GameController.Instance == null )
        {
            return;
        }

        if( PlayerController.Instance.RegisteredPlayerRespawnerId == ID )
        {
            PlayerController.Instance.RegisteredPlayerRespawner = gameObject;
        }
    }
}
