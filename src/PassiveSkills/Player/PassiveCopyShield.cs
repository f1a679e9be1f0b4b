/*
 * Passive skill that copies a share of any shield a monster gives itself to each other living
 * ally, keeping the original source.
 */
using System;

public class PassiveCopyShield : PassiveSkill
{
    public float CopyAmount = 0.25f;
    
    public override void OnReceiveShield(Monster monster, Monster source, int shieldAmount)
    {
        // Shields from other sources are ignored, so copies added to allies do not trigger further
        // copying from this monster.
        if (monster != source) return;

        foreach (var target in CombatController.Instance.GetAlliedMonsters(monster))
        {
            if (target != monster && !target.IsDead())
                target.AddShield(source, (int)Math.Round(shieldAmount * CopyAmount));
        }
    }
}
