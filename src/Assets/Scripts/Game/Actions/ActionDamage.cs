/*
 * Builds and resolves the damage part of a combat action. Start turns each entry of HitTimings
 * into one DamageQueueItem per living target on the action queue, then fires the
 * OnActionDamageStarted hooks of sibling modifiers, buffs, equipment and skills, and lets targets
 * react to being targeted. Each queued item later calls HitMonster, which rolls variance, crit and
 * dodge, passes the damage through caster, equipment and ally hooks, applies the target's defenses
 * in CalculateDamage and deals it through target.Hit. PrecalculateDamage runs the same pipeline
 * against one monster with fixed rolls, sums the result, then unbinds the action and clears its
 * queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ActionDamage : ActionModifier
{
	[ReadOnly()]
	public float TotalDamage;
	[ReadOnly()]
	public float CalculatedDamage;
	[ReadOnly()]
	public float CalculatedTotalDamage;
	/// <summary>
	/// Counts resolved queue entries; DamageQueueItem.Execute and PrecalculateDamage increment it
	/// after each entry, so during HitMonster it holds the zero-based index of the current hit.
	/// </summary>
	public int CurrentHit
	{
		get;
		protected set;
	}
	public List<float> HitTimings;
	public float DamageMultiplicator = 1;
	public float FlashDuration = 0.4f;
	public bool PlayHitAnimation = true;
	
	public EElement Element;
	public EDamageType Type;
	/// <summary>
	/// Extra delay per target index for multi-target hits: a hit timed at 0.5 lands on the enemy at
	/// index 2 at 0.5 + 2 * 0.2 = 0.9.
	/// </summary>
	public float MultipleEnemiesDelay = 0.2f;

    /// <summary>
    /// Collapses the damage type to an element: Physical gives the Physical element, every other
    /// type gives Magical.
    /// </summary>
    public EElement TypeElement
    {
        get
        {
            if (Type == EDamageType.Physical)
                return EElement.Physical;

            return EElement.Magical;
        }
    }
    public float BaseAttackMultiplier { get; set; }
    /// <summary>
    /// Running total of final damage dealt through target.Hit; precalculated hits never add to it.
    /// </summary>
    public float DamageDealt { get; set; }
    public float CritDamageBonus;
    /// <summary>
    /// Fraction of the target's Defense reduction ignored in CalculateDamage; with
    /// DefenseBypassBurnCondition set it counts only against targets with Burn.
    /// </summary>
    public float DefenseBypass;
    public bool DefenseBypassBurnCondition;
    public bool TriggersBleed;
    public bool CannotBeDodged;
    public float LifestealAmount;

    /// <summary>
    /// A Neutral element becomes the element of the caster's PassiveShiftNeutralElement skill when
    /// it has one; any other element is returned unchanged.
    /// </summary>
    public EElement GetElement(Monster caster)
    {
        if (Element == EElement.Neutral)
        {
            PassiveSkill skill = caster.SkillManager.GetPassiveSkill(typeof(PassiveShiftNeutralElement));
            if (skill != null)
                return ((PassiveShiftNeutralElement)skill).ToElement;
        }

        return Element;
    }

	// Use this for initialization
	void Start ()
	{
	    CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Damage;

        // The combo meter multiplier is captured once here and reused by every hit of this action.
        BaseAttackMultiplier = CalculateBaseAttackMultiplier(Action.Caster);

	    // Hits are queued before any hook runs, so the queue already holds them when the
	    // OnActionDamageStarted handlers are called.
	    for (int h=0; h < HitTimings.Count; h++)
	    {
            if (Action.Target is Monster)
                AddDamageToQueue((Monster)Action.Target, DamageMultiplicator * GetAttackStatValue(), HitTimings[h], null);
            else
            {
                // Any target that is not a single Monster is treated as a MonsterList.
                MonsterList targets = (MonsterList)Action.Target;
                for (int i = 0; i < targets.Monsters.Count; i++)
                {
                    Monster monster = targets.Monsters[i];
                    // Dead monsters get no hit, but the index i still counts them, so later
                    // targets keep their time slot.
                    if (monster.IsDead())
                        continue;

                    AddDamageToQueue(monster, DamageMultiplicator * GetAttackStatValue(), HitTimings[h] + (i * MultipleEnemiesDelay));
                }
            }
	    }

        foreach (ActionModifier item in gameObject.GetComponents<ActionModifier>())
        {
            item.OnActionDamageStarted(this);
        }

        Action.Caster.BuffManager.OnActionDamageStarted(this, false);
	    Action.Caster.Equipment.OnActionDamageStarted(this);
	    Action.Caster.SkillManager.OnActionDamageStarted(this);

        ExecuteOnTargets(TriggerOnTarget, 0);

	    Action.Caster.SkillManager.PostActionDamageStarted(this);

        // Only player-owned actions are reported to the combat result.
        if (Action.Caster.BelongsToPlayer)
            CombatController.Instance.CombatResult.ActionDamageStarted(this);
	}

    protected void TriggerOnTarget(Monster target)
    {
        target.BuffManager.OnTargetedByActionDamage(this);
    }

    /// <summary>
    /// Chance that a hit from initiator misses target. Blind adds its miss chance only to the
    /// remaining share: a dodge chance of 0.2 and a blind miss chance of 0.5 give 0.2 + 0.8 * 0.5 =
    /// 0.6. CannotBeDodged drops the target's dodge but keeps the blind part.
    /// </summary>
    public float GetDodgeChance(Monster initiator, Monster target)
    {
        float result = 0;
        if (!CannotBeDodged)
            result += target.GetDodgeChance(initiator, Type);

        if (initiator.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Blind) > 0)
            result += (1 - result) * initiator.BuffManager.GetBlindMissChance();

        return result;
    }

    /// <summary>
    /// Estimates the damage this action would deal to precalculateMonster by binding the action to
    /// initiator and target, queueing the hits and running the start hooks with buffs told it is a
    /// precalculation. isCritical picks the high or low end of the variance instead of rolling.
    /// </summary>
    public int PrecalculateDamage(BaseAction action, bool isCritical, Monster initiator, ITargetable target, Monster precalculateMonster)
    {
        this.action = action;
        action.Caster = initiator;
        action.Target = target;
        CurrentHit = 0;
        // Resets the hit index and queue counter so the dry run starts from zero.
        action.ActionQueueCounter = 0;

        // Shield bursts never crit, matching HitMonster, which skips the crit roll for them.
        if (GetComponent<ActionShieldBurst>() != null)
            isCritical = false;

        int finalDamage = 0;
        BaseAttackMultiplier = CalculateBaseAttackMultiplier(Action.Caster);

        for (int h = 0; h < HitTimings.Count; h++)
        {
            AddDamageToQueue(precalculateMonster, DamageMultiplicator * GetAttackStatValue(), HitTimings[h], null);
        }

        foreach (ActionModifier item in gameObject.GetComponents<ActionModifier>())
        {
            item.OnActionDamageStarted(this);
        }

        action.Caster.BuffManager.OnActionDamageStarted(this, true);
        action.Caster.SkillManager.OnActionDamageStarted(this);
        ExecuteOnTargets(TriggerOnTarget, 0);

        Action.Caster.SkillManager.PostActionDamageStarted(this);

        // A debuff that is certain to land is reported to the caster's skills before the hits are
        // computed; the last argument is 1 when the target has no stacks of that debuff yet and
        // 0.5 otherwise.
        ActionDebuff debuff = action.GetComponent<ActionDebuff>();
        if (debuff != null && debuff.ApplyChance == 1)
        {
            foreach (var buff in debuff.Debuffs)
            {
                int stacks = precalculateMonster.BuffManager.GetDebuffStacks(buff);
                action.Caster.SkillManager.OnApplyDebuffToEnemy(action.Caster, action, precalculateMonster, buff, stacks == 0 ? 1 : 0.5f);
            }
        }

        // Only damage items aimed at precalculateMonster are summed; CurrentHit still advances for
        // every queue entry.
        for (int i = 0; i < action.ActionQueue.Count; i++)
        {
            var item = action.ActionQueue[i] as DamageQueueItem;
            if (item != null && item.target == precalculateMonster)
            {
                int hit = HitMonster(item.target, item.baseDamage, item.procType, true, isCritical);
                // The element multiplier is applied here because HitMonster returns before
                // target.Hit during precalculation.
                finalDamage += Mathf.RoundToInt(hit * item.target.SkillManager.GetDamageMultiplier(GetElement(action.Caster), TypeElement, initiator.SkillManager.GetIgnoreElement(this)));
            }
            CurrentHit++;
        }

        // Unbinds this modifier, caster and target and empties the whole queue, discarding
        // everything queued during the estimate.
        this.action = null;
        action.Caster = null;
        action.Target = null;
        action.ActionQueue.Clear();

        return finalDamage;
    }

    /// <summary>
    /// Physical damage scales with the caster's attack, every other type with magic.
    /// </summary>
    public float GetAttackStatValue()
    {
        if (Type == EDamageType.Physical)
            return Action.Caster.CurrentStats.attack;
        else
            return Action.Caster.CurrentStats.magic;
    }

    /// <summary>
    /// One scheduled hit on one target; baseDamage already holds the stat value times
    /// DamageMultiplicator.
    /// </summary>
    public class DamageQueueItem : ActionQueueItem
    {
        public Monster target;
        public float baseDamage;
        public System.Type src;
        public GameObject particleEffect;
        public EProcType procType;

        /// <summary>
        /// Resolves a real hit with no forced crit, spawns the optional particle effect at the
        /// target with a z offset of -4 and an auto-destroyer, then advances CurrentHit and reports
        /// the damage to achievements.
        /// </summary>
        public override void Execute(BaseAction action)
        {
            ActionDamage dmg = action.GetComponent<ActionDamage>();


            int result = dmg.HitMonster(target, baseDamage, procType, false, false);

            if (particleEffect != null)
            {
                GameObject effect = (GameObject)GameObject.Instantiate(particleEffect);
                effect.transform.position = target.transform.position + new Vector3(0, 0, -4);
                effect.AddComponent<ParticleAutoDestroyer>();
            }

            dmg.CurrentHit++;

            AchievementsManager.Instance.OnDamageDealt(result);
        }
    }

    /// <summary>
    /// Wraps one hit in a DamageQueueItem and schedules it at hitTime on the action bound in the
    /// action field.
    /// </summary>
    public void AddDamageToQueue(Monster target, float baseDamage, float hitTime, GameObject particleEffect = null, EProcType procType = EProcType.None)
    {
        DamageQueueItem damage = new DamageQueueItem();
        damage.target = target;
        damage.baseDamage = baseDamage;
        damage.particleEffect = particleEffect;
        damage.procType = procType;
        action.AddToActionQueue(damage, hitTime);
    }

    /// <summary>
    /// Combines the combo multiplier, the attacker's damage stat, Charge and buff multipliers. Each
    /// Charge stack adds 3% scaled by ChargeMultiplicator: 5 stacks with a multiplicator of 1 give
    /// 1 + 0.03 * 5 = 1.15. Real hits use the stack count from the start of the action, estimates
    /// the current one.
    /// </summary>
    protected float GetAttackMultiplier(Monster attacker, bool precalculation)
    {
        float result = BaseAttackMultiplier;

        result *= attacker.CurrentStats.damageMultiplicator;
        if (precalculation)
            result *= (1 + 0.03f * attacker.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge) * attacker.CurrentStats.ChargeMultiplicator);
        else
            result *= (1 + 0.03f * attacker.BuffManager.ChargeStackAtStartOfAction * attacker.CurrentStats.ChargeMultiplicator);
        result *= attacker.BuffManager.GetAttackDamageMultiplier(Type);

        return result;
    }

    /// <summary>
    /// Only the combo meter feeds this; the attacker argument is not read.
    /// </summary>
    protected float CalculateBaseAttackMultiplier(Monster attacker)
    {
        return GameController.Instance.Combat.ComboMeter.GetDamageMultiplicator();
    }

	/// <summary>
	/// Resolves one hit and returns its final damage; damageMultiplier is the queued base damage.
	/// Precalculation stops after defenses and target reactions, while real hits go on to deal
	/// damage and trigger crit, bleed, lifesteal and post-hit effects.
	/// </summary>
	protected int HitMonster(Monster target, float damageMultiplier, EProcType procType, bool precalculation, bool precalculationCritical)
	{
		bool crit = false;
		float damage = (float)GetAttackMultiplier(Action.Caster, precalculation) * damageMultiplier;

		// Estimates use the ends of the 0.97 to 1.03 variance range, the high end for a critical
		// estimate and the low end otherwise; real hits roll variance and crit, except shield
		// bursts, which keep the raw damage and never crit.
		if (precalculation)
		{
			if (precalculationCritical)
				damage *= 1.03f;
			else
				damage *= 0.97f;

			crit = precalculationCritical;
		}
		else if(GetComponent<ActionShieldBurst>() == null)
		{
			damage *= UnityEngine.Random.Range(0.97f, 1.03f);
			// The crit succeeds when a uniform value in 0..1 is at most crit chance plus skill
			// bonus, so a total of 1 or more always crits.
			crit = UnityEngine.Random.Range(0f, 1f) <= Action.Caster.CurrentStats.critChance
                + action.Caster.SkillManager.GetCritChanceBonus(target, this);
		}

        // Undodgeable hits skip only the target's dodge; a failed TryHittingEnemy on the caster
        // still zeroes the hit. Estimates never miss.
        bool isActionHitUnDodgeable = (CannotBeDodged || action.Caster.SkillManager.IsActionHitUndodgeable(target, this));
        if (!precalculation && ((!isActionHitUnDodgeable && target.TryDodging(action.Caster, Type)) || !action.Caster.BuffManager.TryHittingEnemy()))
		{
            damage = 0;
            crit = false;
			target.SkillManager.OnDodgedHit();
		}
		else
		{
			// With critDamage 0.5 and CritDamageBonus 0.25 a crit multiplies damage by 1.75.
			if (crit)
				damage *= 1 + Action.Caster.CurrentStats.critDamage + CritDamageBonus;

			// Caster skills, equipment and then each ally may change damage by reference before
			// defenses apply, so their bonuses are reduced by the target's defenses too.
			Action.Caster.SkillManager.OnActionDamageHit(this, target, ref damage, crit, procType);
			Action.Caster.Equipment.OnActionDamageHit(this, target, ref damage, crit);
			foreach (Monster otherAllies in CombatController.Instance.GetAlliedMonsters(Action.Caster))
			{
				otherAllies.SkillManager.OnAllyActionDamageHit(this, target, ref damage, crit, procType);
			}


		    CombatController.Instance.UniqueTrigger.Clear();

			damage = CalculateDamage(damage, target);

			// Target skills see the damage after all reductions.
			target.SkillManager.OnBeingHit(this, Action.Caster, ref damage);

            // On-hit debuffs are rolled only for real hits that were not dodged.
            if (!precalculation)
            {
                var DebuffOnHit = GetComponent<ActionDebuffOnHit>();
                if (DebuffOnHit != null)
                {
                    DebuffOnHit.ApplyDebuff(target);
                }
            }
		}
        
        int finalDamage = Mathf.RoundToInt(damage);

        // Estimates return here, before target.Hit and every state change below.
        if (precalculation)
            return finalDamage;

	    EElement ignoreElement = Action.Caster.SkillManager.GetIgnoreElement(this);
        // target.Hit returns the damage it actually applied, which every effect below uses.
        finalDamage = target.Hit(finalDamage, crit, GetElement(action.Caster), TypeElement, FlashDuration, true, PlayHitAnimation, procType, ignoreElement);

        DamageDealt += finalDamage;

		if (crit)
			Action.Caster.Equipment.OnCriticalHit(this);

        // Only keeper monsters advance the combo meter.
        if (Action.Caster.IsKeeperMonster)
            GameController.Instance.Combat.ComboMeter.TriggerHit();

        // A crit with TriggersBleed adds one Bleed stack carrying 20% of the damage: a 150-damage
        // crit adds 30.
        if (crit && TriggersBleed)
        {
            BleedBuff bleed = (BleedBuff)target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1);
            bleed.AddDamage(Mathf.RoundToInt(finalDamage * 0.2f));
        }

        // LifestealAmount is a fraction of final damage: 0.25 of a 200-damage hit heals 50.
        if (LifestealAmount > 0)
            action.Caster.Heal(action.Caster, Mathf.RoundToInt(finalDamage * LifestealAmount), false);

        Action.Caster.SkillManager.OnActionDamagePostHit(this, target, finalDamage, crit);
        return finalDamage;
	}
	
	/// <summary>
	/// Applies the target's defenses. Its Defense reduction is scaled by the caster's DefenseBypass
	/// and DamageReductionBypass stats and by this action's bypass: a reduction of 0.4 with both
	/// stats at 1 and DefenseBypass 0.5 leaves 0.2, so damage keeps 80%.
	/// </summary>
	protected float CalculateDamage(float baseDamage, Monster target)
	{
        float usedDefenseBypass = DefenseBypass;
        if (DefenseBypassBurnCondition && !target.BuffManager.HasDebuff(BuffManager.DebuffType.Burn))
            usedDefenseBypass = 0;

		float damageReduction = target.GetDamageReduction() 
            * Action.Caster.CurrentStats.DefenseBypass * (1 - usedDefenseBypass) 
            * Action.Caster.CurrentStats.DamageReductionBypass;
		// target.CurrentStats.damageReduction acts as a damage multiplier whose removed part the
		// bypass stat shrinks: 0.9 with a bypass of 0.5 becomes 1 - 0.1 * 0.5 = 0.95, and with a
		// bypass of 1 it stays 0.9.
		float enemyDamageReductionBypass = 1 - ((1 - target.CurrentStats.damageReduction) * Action.Caster.CurrentStats.DamageReductionBypass);

		baseDamage *= (1 - damageReduction);
		baseDamage *= enemyDamageReductionBypass * target.CurrentStats.wildMonsterDamageReduction;

        // Actions aimed at all enemies are further scaled by the target's mass attack reduction.
        if (Action.TargetType == ETargetType.AllEnemies)
            baseDamage *= target.CurrentStats.massAttackReduction;

        baseDamage *= target.BuffManager.GetDamageReductionMultiplier();
        return baseDamage;
	}

    /// <summary>
    /// Returns the earliest damage item in queue order, or null when none is queued.
    /// </summary>
    public DamageQueueItem GetFirstDamageQueueItem()
    {
        for (int i = 0; i < action.ActionQueue.Count; i++)
        {
            DamageQueueItem item = action.ActionQueue[i] as DamageQueueItem;
            if (item != null)
                return item;
        }

        return null;
    }

    public DamageQueueItem GetLastDamageQueueItem()
    {
        for (int i = action.ActionQueue.Count - 1; i >= 0; i--)
        {
            DamageQueueItem item = action.ActionQueue[i] as DamageQueueItem;
            if (item != null)
                return item;
        }

        return null;
    }

    /// <summary>
    /// Prefers the last damage item aimed at monster; when none targets it, falls back to the last
    /// damage item of any target, and returns null only when the queue holds no damage items.
    /// </summary>
    public DamageQueueItem GetLastDamageQueueItemForMonster(Monster monster)
    {
        for (int i = action.ActionQueue.Count - 1; i >= 0; i--)
        {
            DamageQueueItem item = action.ActionQueue[i] as DamageQueueItem;
            if (item == null)
                continue;

            if(item.target == monster)
                return item;
        }

        for (int i = action.ActionQueue.Count - 1; i >= 0; i--)
        {
            DamageQueueItem item = action.ActionQueue[i] as DamageQueueItem;
            if (item != null)
                return item;
        }

        return null;
    }
	
	/// <summary>
	/// Shield bursts get a fixed text; otherwise it shows hit count times per-hit percentage, with
	/// the total in brackets for multi-hit actions, so 3 hits at 0.5 read "3 x 50% (150%)", then
	/// type, element and the special properties separated by commas.
	/// </summary>
	public string GetTooltip(BaseAction action, Monster monster)
	{
        if (GetComponent<ActionShieldBurst>() != null)
        {
            string damageType = GetDamageTypeAsString() + " (" + GameDefines.GetElementAsString(GetElement(monster)) + ")";
            string multiplicator = GameDefines.FormatTextAsInfo(GetComponent<ActionShieldBurst>().Multiplicator * 100f + "%", false);

            return string.Format(Utils.LOCA("Expends all Shield to deal {0} damage to a single enemy equal to {1} of the Shield strength", ELoca.UI) + "," 
                + GameDefines.GetSpaceChar() + Utils.LOCA("cannot be dodged", ELoca.UI) + "," + GameDefines.GetSpaceChar() + Utils.LOCA("cannot hit critical", ELoca.UI),
                damageType, multiplicator);
        }

		string multiplesTooltip = HitTimings.Count > 1 ? "(" + (HitTimings.Count * DamageMultiplicator * 100) + "%) " : string.Empty;
		
		string tooltip =
			GameDefines.FormatTextAsInfo(HitTimings.Count.ToString(), false) + " x " +
			GameDefines.FormatTextAsInfo((DamageMultiplicator * 100) + "% ", false) + multiplesTooltip
			+ GetDamageTypeAsString();
		
		tooltip = tooltip + " " + Utils.LOCA("damage", ELoca.UI) + " (" + GameDefines.GetElementAsString(GetElement(monster)) + ")";
		
		bool foundTooltipEntry = false;
		
		// A new line is added only when at least one comma-separated entry below follows;
		// lifesteal is not part of this check and is joined with a dash instead.
		if (action.TargetType == ETargetType.AllEnemies || TriggersBleed || CritDamageBonus > 0 || DefenseBypass > 0 || CannotBeDodged)
			tooltip += Utils.GetTooltipNewLine();
		
		if (action.TargetType == ETargetType.AllEnemies)
		{
			tooltip += Utils.LOCA("hits all enemies", ELoca.UI);
			foundTooltipEntry = true;
		}

        if (TriggersBleed)
        {
            if (foundTooltipEntry)
                tooltip += "," + GameDefines.GetSpaceChar();

            tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("Critical Hits apply {Bleed} stacks qual to {0%} of the damage dealt.", ELoca.UI),0.2f), false);
            foundTooltipEntry = true;
        }
		
		if (CritDamageBonus > 0)
		{
			if (foundTooltipEntry)
				tooltip += "," + GameDefines.GetSpaceChar();
			
			tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("Critical Damage +{0%}", ELoca.UI),CritDamageBonus), false);
			foundTooltipEntry = true;
		}
		
		if (DefenseBypass > 0)
		{
			if (foundTooltipEntry)
				tooltip += "," + GameDefines.GetSpaceChar();
			
            if(DefenseBypassBurnCondition)
            {
                tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("ignores {0%} of the target's Defense damage reduction value if it has {Burn} (Debuff)", ELoca.UI), DefenseBypass), false);
            }
            else
            {
                tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("ignores {0%} of the target's Defense damage reduction value", ELoca.UI), DefenseBypass), false);
            }

			foundTooltipEntry = true;
		}
		
		if (CannotBeDodged)
		{
			if (foundTooltipEntry)
				tooltip += "," + GameDefines.GetSpaceChar();
			
			tooltip += Utils.Format(Utils.LOCA("cannot be dodged", ELoca.UI), DefenseBypass);
			
			foundTooltipEntry = true;
		}

        if (LifestealAmount > 0)
        {
            tooltip += GameDefines.GetSpaceChar() + "-" + GameDefines.GetSpaceChar()
                + GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("heal by {0} of the damage dealt", ELoca.UI),
                    (LifestealAmount * 100) + "%"), false);
        }

		return tooltip;
	}
	
	public string GetDamageTypeAsString()
	{
		if (Type == EDamageType.Physical)
			return Utils.LOCA("physical", ELoca.UI);

		return Utils.LOCA("magical", ELoca.UI);
	}
}
