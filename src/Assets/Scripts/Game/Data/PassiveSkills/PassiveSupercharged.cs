/*
 * In the second stat pass, a monster holding at least StacksRequired Charge stacks gains magic
 * equal to MagicBonus times its attack.
 */
using UnityEngine;

public class PassiveSupercharged : PassiveSkill
{
    public int StacksRequired;

    public float MagicBonus = 1f;

    public override void OnCalculateStatsPostMultiplication(Monster monster, ECalculateStatsPass pass)
    {
        if (pass == ECalculateStatsPass.Pass2 && monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge) >= StacksRequired)
        {
            MonsterStats currentStats = monster.CurrentStats;
            // Attack 50 with MagicBonus 1 adds 50 magic. The result is rounded to the nearest
            // integer.
            currentStats.magic += Mathf.RoundToInt(MagicBonus * (float)currentStats.attack);
            monster.CurrentStats = currentStats;
        }
    }
}
