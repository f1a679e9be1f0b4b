/// <summary>
/// 污浊之水
/// </summary>
public class PassivePollutedWater : PassiveSkill
{
    public float Increase = 0.05f;
    public EMonsterType TypeRestriction = EMonsterType.Aquatic;

    /// <summary>
    /// For debuff-element damage against enemies, adds Increase per living monster of
    /// TypeRestriction found by GetAlliedMonsters. Other elements get 0.
    /// </summary>
    public override float GetEnemyElementalModifier(Monster monster, Monster enemy, EElement element, EElement type)
    {
        int matchingAllyCount = 0;
        if (element == EElement.Debuff || type == EElement.Debuff)
        {
            foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster))
            {
                if (!ally.IsDead() && ally.IsType(TypeRestriction))
                    ++matchingAllyCount;
            }
            // Example: three living matching monsters give 3 × 0.05 = 0.15.
            return (float)matchingAllyCount * this.Increase;
        }
        return 0.0f;
    }
}
