/*
 * Lets a monster escape death once. PreventDeath refuses if the monster already used it, or if
 * ChargedRebirth is set and it holds no Charge. Otherwise it marks the monster, plays the effect,
 * and defers PhoenixAffinityTrigger by one second: through an upkeep trigger during Upkeep, or
 * through a timer otherwise. The trigger heals a share of max health, returns the monster to idle
 * and fires the revive hooks.
 */
using UnityEngine;

public class PassivePhoenixAffinity : PassiveSkill
{
	public float HealAmount = 0.25f;
    public bool ChargedRebirth;

    public GameObject AnimElement;

    public override bool PreventDeath(Monster monster)
    {
        if (monster.TriggeredPhoenixAffinity)
            return false;
	 
	    if (ChargedRebirth && monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge) == 0)
		    return false;

	    // Setting the flag before the delay means a second lethal hit during that second gets
	    // false and is not prevented.
	    monster.TriggeredPhoenixAffinity = true;
        global::AnimElement.PlayAnimElement(this.AnimElement, monster.GetCenterPosition(), false, false);

        if (CombatController.Instance.State.IsState(CombatController.CombatStates.Upkeep))
			monster.AddUpkeepTrigger(this.PhoenixAffinityTrigger, 1f);
		else
		{
			// Outside upkeep, the acting monster's current action is stretched by 1.1 s, longer
			// than the 1 s delay below.
			if (CombatController.Instance.CurrentMonster.CurrentAction != null)
				CombatController.Instance.CurrentMonster.CurrentAction.Duration += 1.1f;
			
			Timer.StartTimer(monster.gameObject, 1f, this.PhoenixAffinityTrigger, monster);
		}
		return true;

    }

    public void PhoenixAffinityTrigger(Monster monster)
    {
        float healPercentage = HealAmount;

        if (ChargedRebirth)
        {
	        // Charge is read when the trigger runs, not in PreventDeath. Example: 40 stacks heal
	        // 0.4 of max health before healMultiplicator. All Charge is then removed, and the
	        // count is reported through OnConsumeCharges.
	        var charges = monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge);
	        healPercentage = charges * 0.01f;
	        monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Charge);
            monster.SkillManager.OnConsumeCharges(charges);
        }

        int healValue = UnityEngine.Mathf.RoundToInt((float) monster.MaxHealth * healPercentage *
                                                     monster.CurrentStats.healMultiplicator);
        monster.Heal(monster, healValue);
        monster.Animator.Play("idle");
        // Passing null reports a revive with no reviving action.
        monster.SkillManager.OnRevive(null);
    }
}
