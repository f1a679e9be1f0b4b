/*
 * Starts an impulse when the owner's Start forwards the map-loaded event.
 */
using UnityEngine;

[System.Serializable]
public class MapLoadedTrigger : ScriptTrigger {
	
	public override void MapLoaded()
	{
		Trigger();
	}
}
