/*
 * Passes when the minimap having an entry for MapName matches Visited, so Visited false tests that
 * no entry exists.
 */
using UnityEngine;
using System;

[Serializable]
public class MapCondition : ScriptCondition {
	
	public string MapName;
	
	public bool Visited = true;
	
	protected override bool EvaluateCondition()
	{
		bool result = PlayerController.Instance.Minimap.GetMapEntry(MapName) != null;
		return Visited == result;
	}
}
