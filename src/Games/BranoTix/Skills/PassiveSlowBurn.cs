/// <summary>
/// Adds no behaviour of its own; every hook keeps the PassiveSkill default.
/// </summary>
public class PassiveSlowBurn : PassiveSkill
{
}
