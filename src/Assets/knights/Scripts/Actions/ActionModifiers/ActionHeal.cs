/*
 * Heals the caster, a target or a group in one or more timed bursts. Start computes one base value
 * from flat and stat-scaled parts and queues a HealQueueItem per timing and target on the owning
 * action. It then lets the caster's skills, equipment and buffs react. Each item later calls
 * HealMonster, which applies crit, skill adjustments and the caster's heal multiplier.
 * PrecalculateHeal runs the same queueing on a borrowed action to predict one monster's total,
 * then empties the queue and clears the action's caster and target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionHeal : ActionModifier
{
    public float ScaleMagic = 1.0f;
    public float HealAmount = 0;
    public float ScaleHealth = 0;
    public float ScaleAttack = 0;
    public float ScaleDamage = 0;
    public bool HealCaster = false;
    public bool IsPotion = false;

    /// <summary>
    /// One heal burst per entry, each value being its delay on the action queue; an empty list
    /// queues no heals.
    /// </summary>
    public List<float> HealTimings = new List<float>();
    /// <summary>
    /// With EnemyHasDebuff, Start heals nothing unless the target monster carries the
    /// EnemyHasDebuff debuff.
    /// </summary>
    public EConditionType ConditionType = EConditionType.None;
    public BuffManager.DebuffType EnemyHasDebuff = BuffManager.DebuffType.Weakness;

    public GameObject HealAnimElement;
    public float AnimElementDelay = 0;
    public float ActionDurationIncrease = 0;

    /// <summary>
    /// Reset and counted once per heal item in PrecalculateHeal, and raised by one each time a
    /// HealQueueItem executes.
    /// </summary>
    public int CurrentHeal { get; protected set; }
    bool startedAnimElement = false;

    float timer;

    void Start()
    {
        // A failed condition returns before queueing, the hooks and the duration increase, so the
        // action heals nothing; the target is cast to Monster here.
        if (ConditionType == EConditionType.EnemyHasDebuff && !((Monster)Action.Target).BuffManager.HasDebuff(EnemyHasDebuff))
        {
            return;
        }
        // A heal that also deals damage leaves the combo type to the damage modifier.
        if (GetComponent<ActionDamage>() == null)
        {
            CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Heal;
        }

        // Computed once here; items recompute it at execution only when ScaleDamage is above zero.
        float healAmount = CalculateBaseHealValue(action.Caster);

        for (int i = 0; i < HealTimings.Count; i++)
        {
            if (HealCaster)
            {
                AddHealToQueue(action.Caster, healAmount, HealTimings[i]);
            }
            else if (action.Target is Monster)
            {
                AddHealToQueue((Monster)action.Target, healAmount, HealTimings[i]);
            }
            else
            {
                MonsterList list = (MonsterList)action.Target;
                // Group heals stagger by 0.2 s per list index, and dead entries still advance the
                // index: timing 0.5 for the third monster gives 0.5 + 2 × 0.2 = 0.9.
                for (int j = 0; j < list.Monsters.Count; j++)
                {
                    Monster target = list.Monsters[j];
                    if (!target.IsDead())
                    {
                        AddHealToQueue(target, healAmount, HealTimings[i] + j * 0.2f);
                    }
                }
            }
        }

        // The hooks run after queueing, in this order; BuffManager gets false here and true in
        // PrecalculateHeal.
        action.Caster.SkillManager.OnActionHealStarted(this);
        action.Caster.Equipment.OnActionHealStarted(this);
        action.Caster.BuffManager.OnActionHealStarted(this, false);
        action.Caster.SkillManager.PostActionHealStarted(this);
        action.Duration += ActionDurationIncrease;
    }

    public void AddHealToQueue(Monster target, float healAmount, float healTime)
    {
        HealQueueItem item = new HealQueueItem();
        item.target = target;
        item.healAmount = healAmount;
        action.AddToActionQueue(item, healTime);
    }

    /// <summary>
    /// Predicts what precalculateMonster would receive; with a group target every burst is aimed at
    /// precalculateMonster. No crit is rolled, and the rounded sum uses the caster's
    /// healMultiplicator and the monster's receiveHealMultiplicator. Afterwards this modifier's
    /// action reference is null.
    /// </summary>
    public int PrecalculateHeal(BaseAction action, Monster initiator, ITargetable target, Monster precalculateMonster)
    {
        this.action = action;
        action.Caster = initiator;
        action.Target = target;
        action.ActionQueueCounter = 0;
        CurrentHeal = 0;
        int totalHeal = 0;

        float healAmount = CalculateBaseHealValue(initiator);

        for (int i = 0; i < HealTimings.Count; i++)
        {
            AddHealToQueue(target is Monster ? (Monster)target : precalculateMonster, healAmount, HealTimings[i]);
        }
        action.Caster.SkillManager.OnActionHealStarted(this);
        action.Caster.Equipment.OnActionHealStarted(this);
        action.Caster.BuffManager.OnActionHealStarted(this, true);
        action.Caster.SkillManager.PostActionHealStarted(this);

        for (int i = 0; i < action.ActionQueue.Count; i++)
        {
            HealQueueItem item = action.ActionQueue[i] as HealQueueItem;
            if (item != null)
            {
                // Skills may change item.healAmount through the ref, so the sum includes their
                // adjustments; only items aimed at precalculateMonster are added.
                action.Caster.SkillManager.OnActionHealTarget(this, item.target, ref item.healAmount);
                if (item.target == precalculateMonster)
                {
                    totalHeal += Mathf.RoundToInt(item.healAmount * action.Caster.CurrentStats.healMultiplicator * precalculateMonster.CurrentStats.receiveHealMultiplicator);
                }
                CurrentHeal++;
            }
        }
        this.action = null;
        action.Caster = null;
        action.Target = null;
        action.ActionQueue.Clear();

        return totalHeal;
    }

    /// <summary>
    /// Flat amount plus stat scalings: HealAmount 10, ScaleMagic 1 with magic 20 and ScaleHealth
    /// 0.1 with MaxHealth 200 give 10 + 20 + 20 = 50. ScaleDamage adds a share of the sibling
    /// ActionDamage's DamageDealt at call time.
    /// </summary>
    protected float CalculateBaseHealValue(Monster initiator)
    {
        float healAmount = HealAmount + ScaleMagic * initiator.CurrentStats.magic + ScaleHealth * initiator.MaxHealth + ScaleAttack * initiator.CurrentStats.attack;
        ActionDamage damage = GetComponent<ActionDamage>();
        if (damage != null && ScaleDamage > 0)
        {
            float damageDealt = damage.DamageDealt * ScaleDamage;
            healAmount += damageDealt;
        }
        // Potion multipliers compound over every living ally of the caster: two allies at 1.5 each
        // turn 50 into 112.5.
        if (IsPotion)
        {
            List<Monster> monsters = CombatController.Instance.GetAlliedMonsters(action.Caster);

            foreach (Monster monster in monsters)
            {
                if (!monster.IsDead())
                {
                    healAmount *= monster.SkillManager.GetPotionMultiplier();
                }
            }
        }

        return healAmount;
    }

    /// <summary>
    /// Plays HealAnimElement once at the caster's position after AnimElementDelay seconds.
    /// </summary>
    void Update()
    {
        timer += Time.deltaTime;

        if (HealAnimElement != null && !startedAnimElement && timer > AnimElementDelay)
        {
            AnimElement.PlayAnimElement(HealAnimElement, Action.Caster.transform.position, false);
            startedAnimElement = true;
        }
    }

    /// <summary>
    /// Crit is possible only with the PassiveCriticalHeal passive; a roll at or below critChance
    /// plus the skill bonus multiplies by 1 + critDamage, so 40 with critDamage 0.5 becomes 60.
    /// Skills then adjust the amount before rounding after the heal multiplicator.
    /// </summary>
    void HealMonster(Monster monster, float healAmount)
    {
        bool crit = false;
        if (action.Caster.SkillManager.HasPassiveSkill(typeof(PassiveCriticalHeal)))
        {
            crit = UnityEngine.Random.Range(0.0f, 1.0f) <= action.Caster.CurrentStats.critChance + action.Caster.SkillManager.GetCritChanceBonus(monster, this);
        }
        if (crit)
        {
            healAmount *= (1 + action.Caster.CurrentStats.critDamage);
        }

        if (monster.IsKeeperMonster)
        {
            GameController.Instance.Combat.ComboMeter.TriggerHit();
        }

        Action.Caster.SkillManager.OnActionHealTarget(this, monster, ref healAmount);

        monster.Heal(action.Caster, Mathf.RoundToInt(healAmount * action.Caster.CurrentStats.GetHealMultiplicator(action.Caster)), true, crit);
    }

    /// <summary>
    /// Builds text such as '2 x (10 + 150% Magic)' for two timings, HealAmount 10 and ScaleMagic
    /// 1.5; parentheses appear only when a flat amount and a scaling both exist.
    /// </summary>
    public string GetTooltip(BaseAction action)
    {
        string result = string.Empty;
        string healPart = string.Empty;
        // A newline separates this from the damage text when the action also damages.
        if (action.GetComponent<ActionDamage>() != null)
        {
            result += Utils.GetTooltipNewLine();
        }
        if (HealTimings.Count > 1)
        {
            healPart += HealTimings.Count + " x ";
        }
        if (HealAmount > 0)
        {
            if (ScaleMagic > 0 || ScaleHealth > 0 || ScaleAttack > 0 || ScaleDamage > 0) {
                healPart += "(";
            }
        }
        if (HealAmount > 0)
        {
            healPart += GameDefines.FormatTextAsInfo(HealAmount.ToString(), false);
        }
        if (ScaleMagic > 0)
        {
            healPart += " + " + GameDefines.FormatTextAsInfo((ScaleMagic * 100).ToString() + "%" + GameDefines.GetSpaceChar(), false) + Utils.LOCA("Magic", ELoca.UI);
        }
        if (ScaleHealth > 0)
        {
            healPart += " + " + GameDefines.FormatTextAsInfo((ScaleHealth * 100).ToString() + "%" + GameDefines.GetSpaceChar(), false) + Utils.LOCA("Max Health", ELoca.UI);
        }
        if (ScaleAttack > 0)
        {
            healPart += " + " + GameDefines.FormatTextAsInfo((ScaleAttack * 100).ToString() + "%" + GameDefines.GetSpaceChar(), false) + Utils.LOCA("Attack", ELoca.UI);
        }
        if (ScaleDamage > 0)
        {
            healPart += string.Format(Utils.LOCA("{0} of the damage dealt", ELoca.UI), GameDefines.FormatTextAsInfo((ScaleDamage * 100).ToString() + "%", false));
        }
        if (HealAmount > 0)
        {
            if (ScaleMagic > 0 || ScaleHealth > 0 || ScaleAttack > 0 || ScaleDamage > 0) {
                healPart += ")";
            }
        }
        if (HealCaster)
        {
            result += string.Format(Utils.LOCA("Heal self for {0}", ELoca.UI), healPart);
        }
        else if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
        {
            result += string.Format(Utils.LOCA("Heal target for {0}", ELoca.UI), healPart);
        }
        else
        {
            result += string.Format(Utils.LOCA("Heal all for {0}", ELoca.UI), healPart);
        }
        if (ConditionType == EConditionType.EnemyHasDebuff)
        {
            result += string.Format(Utils.LOCA(" if the enemy has {0} (Debuff)", ELoca.UI), GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(EnemyHasDebuff), false));
        }

        return result;
    }

    /// <summary>
    /// One queued burst for one target; Execute uses the first ActionHeal found on the action's
    /// object.
    /// </summary>
    public class HealQueueItem : ActionQueueItem
    {
        public Monster target;
        public float healAmount;

        public override void Execute(BaseAction action)
        {
            ActionHeal heal = action.GetComponent<ActionHeal>();
            // Damage-scaled heals are recomputed here so they use the damage dealt by now, not at
            // Start.
            if (heal.ScaleDamage > 0)
            {
                heal.HealMonster(target, heal.CalculateBaseHealValue(action.Caster));
            }
            else
            {
                heal.HealMonster(target, healAmount);
            }
            heal.CurrentHeal++;
        }
    }

    public enum EConditionType
    {
        None,
        EnemyHasDebuff
    }
}
