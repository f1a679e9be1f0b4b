using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EncounterEntry {
	public EEncounterType EncounterType;
	public bool IsVariableLevel;
	public List<Monster> Monsters;
}
