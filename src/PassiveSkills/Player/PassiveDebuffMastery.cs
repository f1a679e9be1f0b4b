// Its owner may put one stack of each debuff type beyond the usual limit on a target (BuffManager keeps the mastery entries).
public class PassiveDebuffMastery : PassiveSkill
{
}
