/*
 * Lets the owner cover part of an ally's cost. While the owner holds enough mana, the ally's cost
 * modifier drops by ManaReduction. When the ally then spends mana, the owner pays that share from
 * its own pool. The payment is relayed to each living monster from GetAlliedMonsters as mana
 * spent, with the donor flag cleared.
 */
using UnityEngine;

public class PassiveManaDonor : PassiveSkill
{
    public float ManaReduction = 0.2f;
    
    public override float GetAllyManaModifier(BaseAction action, Monster monster, Monster target)
    {
        // The owner's own actions get no discount. Example: ManaReduction 0.2 on a 30-mana action
        // requires the owner to hold at least 6 mana.
        if (monster != target && monster.CurrentMana >= Mathf.RoundToInt((float)ManaReduction * action.Mana))
            return -this.ManaReduction;
        return 0.0f;
    }

    public override void OnAllyManaSpent(Monster monster, Monster ally, int manaAmount, int originalCastCost, bool triggerManaDonor)
    {
        // Relayed events arrive with triggerManaDonor false, so they never start a second
        // donation.
        if (monster != ally & triggerManaDonor)
        {
            int donatedMana = Mathf.RoundToInt((float)this.ManaReduction * (float)originalCastCost);
            // If the owner can no longer afford the share when the mana is actually spent, nothing
            // is paid or relayed.
            if (monster.CurrentMana < donatedMana)
                return;

            monster.ModifyMana(-donatedMana, true);
            foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(monster))
            {
                if (!alliedMonster.IsDead())
                    alliedMonster.SkillManager.OnAllyManaSpent(donatedMana, originalCastCost, monster, false);                    
            }
        }
    }
}
