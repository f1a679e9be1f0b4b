/*
 * Picks and carries out combat actions for one enemy monster. MonsterAIManager calls ResetAI on
 * every enemy at the start of a turn, then calls PickAction once per action the monster gets that
 * turn. PickAction rates each skill line with RateAction and spends from a virtual mana pool, so
 * later picks in the same turn see less mana. RateAction also sets the heal target that PickAction
 * then marks. Once the manager has fixed the order, StartPickedAction reads the current entry back
 * from the manager, picks a target and starts the action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterAI : MonoBehaviour
{
    /// <summary>
    /// Inspector-configured override for one action line. Turn is checked only in champion
    /// encounters. AllowOnOtherTurns false blocks the line outside that case. OnlyBaseLevel makes
    /// PickAction use this exact action instead of the highest usable one. OrderInTurn is the slot
    /// the manager requires this action to take in the turn order.
    /// </summary>
    [Serializable]
    public class PredefinedAIAction
    {
        public int Turn;
        public GameObject Action;
        public bool AllowOnOtherTurns;
        public bool OnlyBaseLevel;
        public int OrderInTurn;
    }

    private const float MonsterActingDelay = 0.3f;
    private Monster monster;
    /// <summary>
    /// Written by RateAction while rating heals; PickAction reads it only when the winning action
    /// is a pure heal.
    /// </summary>
    private Monster healTarget;
    /// <summary>
    /// Best rating found so far in the current PickAction loop. RateAction reads it, so the heal
    /// target follows the overall best candidate and not just the best target of one heal skill.
    /// </summary>
    private float highestRating;
    /// <summary>
    /// Copy of the monster's mana that shrinks with each pick this turn; reset from CurrentMana in
    /// ResetAI.
    /// </summary>
    private int virtualMana;
    /// <summary>
    /// Random factor from 0.7 to 1, drawn once per turn, that caps how much of MaxMana
    /// GetAvailableMana allows.
    /// </summary>
    private float spendManaMultiplicator;

    public List<PredefinedAIAction> PredefinedActions = new List<PredefinedAIAction>();

    public float DamageScore { get; protected set; }
    public int HitsCount { get; protected set; }
    public int OrderInTurn { get; protected set; }
    /// <summary>
    /// Set when another monster's pure heal picks this one, so later heal ratings skip it; cleared
    /// in ResetAI.
    /// </summary>
    public bool WillReceiveHeal { get; set; }


    private void Awake()
    {
        monster = GetComponent<Monster>();
    }

    private void Update()
    {

    }

    /// <summary>
    /// Must run before this turn's PickAction calls, since it refills virtualMana and clears the
    /// heal flag.
    /// </summary>
    public void ResetAI()
    {
        virtualMana = monster.CurrentMana;
        WillReceiveHeal = false;
        spendManaMultiplicator = UnityEngine.Random.Range(0.7f, 1f);
    }

    /// <summary>
    /// Example: MaxMana 100 and a multiplier of 0.8 give 80. With actionCount 2 this becomes
    /// round(80 × (0.5 + 0.2)) = 56, and the result is the smaller of that and virtualMana.
    /// </summary>
    public int GetAvailableMana()
    {
        int possibleMana = Mathf.RoundToInt(monster.MaxMana * spendManaMultiplicator);
        if (monster.CurrentStats.actionCount > 1)
        {
            possibleMana = Mathf.RoundToInt(possibleMana * (1f / monster.CurrentStats.actionCount + 0.2f));
        }
        return Mathf.Min(virtualMana, possibleMana);
    }

    public void StartPickedAction()
    {
        // The action comes from the manager's current MonsterOrder entry, not from this component,
        // so this only works while that entry belongs to this monster.
        BaseAction pickedAction = CombatController.Instance.MonsterAI.GetCurrentAction();
        ITargetable target = null;
        ITargetable defaultTarget = null;

        switch (pickedAction.TargetType)
        {
            case ETargetType.SingleEnemy:
                defaultTarget = PickEnemyTarget();
                // defaultTarget keeps the random pick, while target is whatever that monster's
                // TryToTarget returns; StartAction receives both.
                target = ((Monster)defaultTarget).TryToTarget(monster);
                break;
            case ETargetType.AllEnemies:
                target = GameController.Instance.Combat.TargetPlayerMonsters;
                break;
            case ETargetType.SingleAlly:
                target = PickAllyTarget(pickedAction);
                break;
            case ETargetType.Self:
                target = monster;
                break;
            case ETargetType.AllAllies:
                target = GameController.Instance.Combat.TargetEnemies;
                break;
        }
        monster.StartAction(pickedAction, target, defaultTarget);
        // The index moves on only after this action has started, so GetCurrentAction above still
        // saw this entry.
        CombatController.Instance.MonsterAI.IncreaseCurrentAction();
    }

    public BaseAction PickAction()
    {
        BaseAction action;
        int highestSkill = -1;
        highestRating = 0;

        OrderInTurn = -1;

        // Each action line is rated by its highest usable skill. A rating must beat the previous
        // best, which starts at 0, so ratings of 0 or below (such as the -1 rejections) are never
        // chosen.
        for (int i = 0; i < monster.SkillManager.Actions.Count; i++)
        {
            float currentRating = RateAction(monster.SkillManager.GetHighestUsableSkill(monster.SkillManager.Actions[i]));
            if (currentRating > highestRating)
            {
                highestSkill = i;
                highestRating = currentRating;
            }
        }
        if (highestSkill >= 0)
        {
            action = monster.SkillManager.GetHighestUsableSkill(monster.SkillManager.Actions[highestSkill]);
            // Only the first predefined entry in the same action line applies.
            foreach (PredefinedAIAction predefinedAIAction in PredefinedActions)
            {
                if (action.IsSameActionLine(predefinedAIAction.Action.GetComponent<BaseAction>()))
                {
                    if (predefinedAIAction.OnlyBaseLevel)
                    {
                        action = predefinedAIAction.Action.GetComponent<BaseAction>();
                    }
                    OrderInTurn = predefinedAIAction.OrderInTurn;
                    break;
                }
            }

            // A pure heal reserves its target, so other monsters' RateAction calls this turn skip
            // that ally.
            if (action.GetComponent<ActionHeal>() != null && action.GetComponent<ActionDamage>() == null)
            {
                healTarget.AI.WillReceiveHeal = true;
            }
        }
        else
        {
            // Used when no line rated above 0.
            action = GameController.Instance.Combat.DefaultActions[0].GetComponent<BaseAction>();
        }

        ActionDamage damageAction = action.GetComponent<ActionDamage>();
        HitsCount = 0;
        if (damageAction != null)
        {
            float currentStat = (damageAction.Type == EDamageType.Physical ? monster.BaseStats.attack : monster.BaseStats.magic);
            // Example: a multiplier of 1.5 with 2 hit timings and an attack of 10 gives a
            // DamageScore of 30; Magic damage uses the magic stat instead.
            DamageScore = damageAction.DamageMultiplicator * damageAction.HitTimings.Count * currentStat;
            HitsCount = damageAction.HitTimings.Count;
        }
        else
        {
            DamageScore = 0;
        }
        ActionBuff buffAction = action.GetComponent<ActionBuff>();
        ActionHeal healAction = action.GetComponent<ActionHeal>();
        ActionShield shieldAction = action.GetComponent<ActionShield>();
        // Buff count wins over heal timings, which win over shield timings, and any of these
        // replaces the damage hit count.
        if (buffAction != null)
        {
            HitsCount = buffAction.Buffs.Count;
        }
        else if(healAction != null)
        {
            HitsCount = healAction.HealTimings.Count;
        }
        else if(shieldAction != null)
        {
            HitsCount = shieldAction.ShieldTimings.Count;
        }

        // Deducted after choosing, so the monster's next PickAction this turn rates against the
        // remaining mana.
        virtualMana -= action.GetManaCost(monster);
        return action;
    }

    /// <summary>
    /// Returns -1 to reject an action; larger values win in PickAction.
    /// </summary>
    private float RateAction(BaseAction action)
    {
        if (action.GetManaCost(monster) > virtualMana)
        {
            return -1;
        }

        // During StartTurn the pool holds earlier picks from this turn, so a monster never takes
        // the same line twice in one turn.
        foreach (MonsterAIManager.ActionPoolEntry entry in CombatController.Instance.MonsterAI.ActionPool)
        {
            if (entry.Monster == monster && entry.PickedAction.IsSameActionLine(action))
            {
                return -1;
            }
        }

        // A predefined entry for the current turn in a champion encounter scores 10, which is
        // above the random ratings below.
        if (CombatController.Instance.CurrentEncounter.IsChampion)
        {
            foreach (PredefinedAIAction predefinedAIAction in PredefinedActions)
            {
                if (action.IsSameActionLine(predefinedAIAction.Action.GetComponent<BaseAction>()) &&
                    predefinedAIAction.Turn == CombatController.Instance.TurnCount)
                {
                    return 10;
                }
            }
        }

        // Reached when the champion turn rule did not apply; lines restricted to their own turn
        // are then rejected.
        foreach (PredefinedAIAction predefinedAIAction in PredefinedActions)
        {
            if (action.IsSameActionLine(predefinedAIAction.Action.GetComponent<BaseAction>()) && predefinedAIAction.AllowOnOtherTurns == false)
            {
                return -1;
            }
        }

        if (action.GetComponent<ActionHeal>() != null && action.GetComponent<ActionDamage>() == null)
        {
            float healRating = 0;
            // Pure heals are rejected when the player has exactly one active monster.
            if (PlayerController.Instance.Monsters.Active.Count == 1)
            {
                return -1;
            }

            foreach (Monster target in CombatController.Instance.Enemies)
            {
                float hpPercent = (float)target.CurrentHealth / (float)target.MaxHealth;
                if (target.IsDead() == false && target.AI.WillReceiveHeal == false && hpPercent < 0.75f)
                {
                    // Example: Mana 200 gives 0.2; at 50% health, minus 0.05 and minus 0.08, plus
                    // a random 0 to 0.15, so 0.07 to 0.22. Only living allies below 75% health
                    // that are not already reserved count.
                    float currentHealingRating = (action.Mana / 1000f) + UnityEngine.Random.Range(0f, 0.15f) - 0.1f * hpPercent - 0.08f;
                    if (currentHealingRating > healRating)
                    {
                        healRating = currentHealingRating;
                        // The target is kept only if it also beats the best rating PickAction has
                        // seen so far.
                        if (currentHealingRating > highestRating)
                        {
                            healTarget = target;
                        }
                    }
                }
            }

            return healRating;
        }
        ActionBuff actionBuff = action.GetComponent<ActionBuff>();
        if (actionBuff != null && action.GetComponent<ActionDamage>() == null)
        {
            if (action.TargetType == ETargetType.AllAllies)
            {
                int countTargets = 0;
                int countBuffed = 0;
                // Counts per buff and per living ally, so 2 buffs and 3 living allies give
                // countTargets 6.
                foreach (BuffManager.BuffType buff in actionBuff.Buffs)
                {
                    foreach (Monster target in CombatController.Instance.Enemies)
                    {
                        if (target.IsDead() == false)
                        {
                            countTargets++;
                            if (target.BuffManager.HasBuff(buff))
                            {
                                countBuffed++;
                            }
                        }
                    }
                }
                if (countBuffed >= countTargets / 2f)  // Don't cast group buff if at least half of the target monsters are already buffed
                {
                    return -1;
                }
            }
            else
            {
                // A single-target buff is rejected when every living ally already has at least one
                // of its buffs.
                bool isAnyTargetNotBuffed = false;
                foreach (Monster target in CombatController.Instance.Enemies)
                {
                    if (target.IsDead() == false)
                    {
                        bool isTargetUnbuffed = false;
                        foreach (BuffManager.BuffType buff in actionBuff.Buffs)
                        {
                            if (target.BuffManager.HasBuff(buff))
                            {
                                isTargetUnbuffed = true;
                                break;
                            }
                        }
                        if (isTargetUnbuffed == false)
                        {
                            isAnyTargetNotBuffed = true;
                            break;
                        }
                    }
                }
                if (isAnyTargetNotBuffed == false)
                {
                    return -1;
                }
            }

            // Unlike the check at the top, this one matches picks from any monster, so only one
            // monster per turn takes a given buff line.
            foreach (MonsterAIManager.ActionPoolEntry entry in CombatController.Instance.MonsterAI.ActionPool)
            {
                if (entry.PickedAction.IsSameActionLine(action))
                {
                    return -1;
                }
            }

            // Turn 1 gives 0.6 − 0.3 = 0.3, so a 30% chance of about 1 and otherwise about −1.
            // From turn 2 on, the chance is 0 or below.
            float buffChance = 0.6f - MonsterActingDelay * CombatController.Instance.TurnCount;
            return ((UnityEngine.Random.Range(0f, 1f) <= buffChance) ? 1 : -1) + UnityEngine.Random.Range(0f, 0.1f);
        }
        if (action.GetComponent<ActionShield>() != null && action.GetComponent<ActionDamage>() == null)
        {
            // Example: Mana 200 gives 0.2 + 0..0.15 − 0.14 = 0.06 to 0.21.
            return ((action.Mana / 1000f) + UnityEngine.Random.Range(0f, 0.15f) - 0.14f);
        }

        // Default rating for damage and mixed actions. A mixed heal adds 0.05 minus a tenth of the
        // monster's health fraction: 0 at 50% health and −0.05 at full health.
        float rating = (action.Mana / 1000f) + UnityEngine.Random.Range(0f, 0.1f) - 0.07f;
        if(action.GetComponent<ActionHeal>() != null)
        {
            rating += (float)-monster.CurrentHealth / (float)monster.MaxHealth / 10f + 0.05f;
        }

        return rating;
    }

    /// <summary>
    /// Draws a random player monster and redraws while the drawn one is dead.
    /// </summary>
    private ITargetable PickEnemyTarget()
    {
        int monsterCount = GameController.Instance.Combat.PlayerMonsters.Count;
        Monster target = GameController.Instance.Combat.PlayerMonsters[UnityEngine.Random.Range(0, monsterCount)];
        while (target.IsDead())
        {
            target = GameController.Instance.Combat.PlayerMonsters[UnityEngine.Random.Range(0, monsterCount)];
        }
        return target;
    }

    /// <summary>
    /// Scores each living ally and returns the highest. bestRating starts at −1, so the first
    /// living ally is always taken over null; the result is null only when none are alive.
    /// </summary>
    private ITargetable PickAllyTarget(BaseAction action)
    {
        _ = GameController.Instance.Combat.Enemies.Count;

        Monster bestTarget = null;
        float bestRating = -1;

        foreach (Monster target in CombatController.Instance.Enemies)
        {
            if (target.IsDead() == false)
            {
                float targetRating = 0f;
                if (action.GetComponent<ActionHeal>() != null)
                {
                    targetRating = (1f - (float)target.CurrentHealth / (float)target.MaxHealth) + UnityEngine.Random.Range(0f, 0.1f);
                }
                else if (action.GetComponent<ActionBuff>() != null)
                {
                    foreach (BuffManager.BuffType buff in action.GetComponent<ActionBuff>().Buffs)
                    {
                        if (target.BuffManager.HasBuff(buff))
                        {
                            targetRating = UnityEngine.Random.Range(0.001f, 0.1f);
                            break;
                        }
                    }
                    if (targetRating == 0)
                    {
                        // An ally with none of the buffs scores its health fraction plus 0.15 per
                        // difficulty point plus a random 0 to 0.4, which keeps it above the 0.001
                        // to 0.1 given to already-buffed allies.
                        targetRating = ((float)target.CurrentHealth / (float)target.MaxHealth) + target.DifficultyRating * 0.15f + UnityEngine.Random.Range(0f, 0.4f);
                    }
                }
                else if (action.GetComponent<ActionRedirect>() != null && target == monster)
                {
                    targetRating = 0;
                }
                else
                {
                    targetRating = UnityEngine.Random.Range(0f, 1f);
                }
                if (targetRating > bestRating)
                {
                    bestRating = targetRating;
                    bestTarget = target;
                }
            }
        }
        return bestTarget;
    }
}
