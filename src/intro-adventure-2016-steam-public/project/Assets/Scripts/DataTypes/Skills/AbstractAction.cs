/*
 * Skill type that adds a mana value and a duration to BaseSkill.
 */
using UnityEngine;


public class AbstractAction : BaseSkill {
	
	public int Mana;
	public float Duration;
}
