/// <summary>
/// When an ally is revived, heals it for HealValue of its max health. It then adds DebuffCount
/// random debuffs sourced from the owner and AgeStackCount Age stacks, which the overlay shows.
/// </summary>
public class PassiveNecromancy : PassiveSkill
{
    public float HealValue = 0.25f;
    public int AgeStackCount = 3;
    public int DebuffCount = 3;


    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Age);
    }

    public override void OnAllyRevive(Monster monster, Monster revivedMonster, ActionRevive action)
    {
        // Example: 0.25 of 400 max health heals 100.
        revivedMonster.Heal(monster, UnityEngine.Mathf.RoundToInt((float)this.HealValue * (float)revivedMonster.MaxHealth));
        for (int index = 0; index < this.DebuffCount; ++index)
            revivedMonster.BuffManager.AddRandomDebuff(monster);
        revivedMonster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Age, this.AgeStackCount);
    }
}
