/// <summary>
/// Scales defense and offense with the mana held. Each full block of ManaRequired mana multiplies
/// damageReduction by (1 - Multiplier) and adds Multiplier to the outgoing damage factor.
/// </summary>
public class PassiveManaPotential : PassiveSkill
{
    public float Multiplier = 0.05f;
    public int ManaRequired = 20;

    public override void OnCalculateStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // Integer division counts whole blocks only. Example: 47 mana with ManaRequired 20 gives 2
        // blocks, so damageReduction is multiplied by 0.95^2 = 0.9025.
        stats.damageReduction *= 
            UnityEngine.Mathf.Pow(1.0f-Multiplier, monster.CurrentMana / ManaRequired);
        monster.CurrentStats = stats;
    }

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, 
        EProcType procType)
    {
        if (this.IsPreview(action.Action))
        {
            // Previews read current mana, while real hits read the caster's ManaStartOfAction.
            // Example: 47 / 20 = 2 blocks, times 0.05, multiplies damage by 1.1.
            damage *= 1f + action.Action.Caster.CurrentMana / ManaRequired * Multiplier;
        }
        else
        {
            damage *= 
                1f + action.Action.Caster.SkillManager.ManaStartOfAction / ManaRequired * Multiplier;
        }
    }
}
