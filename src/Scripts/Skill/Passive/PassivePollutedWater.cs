/// <summary>
/// 污浊之水
/// </summary>
public class PassivePollutedWater : PassiveSkill
{
    public float Increase = 0.05f;
    public EMonsterType TypeRestriction = EMonsterType.Aquatic;

    public override float GetEnemyElementalModifier(Monster monster, Monster enemy, EElement element, EElement type)
    {
        int num = 0;
        if (element == EElement.Debuff || type == EElement.Debuff)
        {
            foreach (Monster monster1 in CombatController.Instance.GetAlliedMonsters(monster))
            {
                if (!monster1.IsDead() && monster1.IsType(TypeRestriction))
                    ++num;
            }
            return (float)num * this.Increase;
        }
        return 0.0f;
    }
}
