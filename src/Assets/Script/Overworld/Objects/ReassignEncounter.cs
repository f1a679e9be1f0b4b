/*
 * On the first call, stores the player's current spawn level in a progress integer and sets a
 * progress flag so later calls reuse that stored level. Every call then writes the stored level
 * into the current minimap entry's encounter level.
 */
using UnityEngine;

public class ReassignEncounter : MonoBehaviour
{
    public string ReassignLevelBool;
    public string ReassignLevelVariable;

    public void Reassign()
    {
	    if (!ProgressManager.Instance.GetBool(ReassignLevelBool))
		{
			ProgressManager.Instance.SetInt(ReassignLevelVariable, PlayerController.Instance.CurrentSpawnLevel);
	        ProgressManager.Instance.SetBool(ReassignLevelBool, true);
		} 

        PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel = ProgressManager.Instance.GetInt(ReassignLevelVariable);
    }
}
