/*
 * After the monster dodges a hit, a roll against chance (0.5 by default) gives it a random buff
 * credited to this skill.
 */
using UnityEngine;

public class PassiveMartialProwess : PassiveSkill
{
	public float chance = 0.5f;

	public override void OnDodgeHit(Monster source, Monster monster)
	{
		if (UnityEngine.Random.Range(0.0f, 1f) < chance)
            monster.BuffManager.AddRandomBuff(new BuffSourceChain(this, monster));
    }
}
