using System;

[Serializable]
public struct MonsterArmyEntry
{
	public int MonsterId;
	public int Level;
	public int Experience;
	public int Shift;
}
