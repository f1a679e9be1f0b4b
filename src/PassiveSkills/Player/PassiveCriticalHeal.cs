// Lets the monster's heals crit (ActionHeal checks for this passive).
public class PassiveCriticalHeal : PassiveSkill
{
}
