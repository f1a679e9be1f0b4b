/*
 * Declares an interactable that reports CanInteract false, does nothing on Interact and only holds
 * a serialized encounter configuration.
 */
using System.Xml.Serialization;
using UnityEngine;

public class StartCombat : Interactable 
{
    public override bool CanInteract()
    {
        return false;
    }

    [SerializeField]
    private MonsterEncounter.EncounterConfig enemies;

    public override void Interact()
    {
    }
}
