using System;

// A struct: Monster.CalculateBaseStats copies the shift stats and adds to the copy, leaving the prefab values untouched.
[Serializable]
public struct MonsterBaseStats
{
	public int attack;
	public int magic;
	public int defense;
	public int health;
	public int mana;
}
