/*
 * Schedules debuffs on enemies as entries of the action queue. When the action also deals damage,
 * every debuff is queued on each of its targets; otherwise each debuff goes to TargetCount
 * randomly chosen living enemies that can take it. Each entry rolls ApplyChance, scaled by the
 * target's debuff probability, when it executes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionDebuff : ActionModifier
{
	public List<BuffManager.DebuffType> Debuffs;
	public float ApplyDelay;
    public float ApplyChance = 1;
    public int TargetCount = 1;
	
    /// <summary>
    /// Queue entry that applies one debuff to one monster through the action's ActionDebuff when
    /// its time comes.
    /// </summary>
    public class DebuffQueueItem : ActionQueueItem
    {
        public BuffManager.DebuffType debuffType;
        public Monster target;

        public override void Execute(BaseAction action)
        {
            action.GetComponent<ActionDebuff>().ApplyDebuff(target, debuffType);
        }
    }

	// Use this for initialization
	void Start ()
	{
        // With damage present the debuffs follow the action's own targets, spaced 0.1 apart per
        // target.
        if(GetComponent<ActionDamage>() != null)
        {
            AddQueueEntryPerTarget(AddToQueue, ApplyDelay, 0.1f);
            return;
        }

        for (int i = 0; i < Debuffs.Count; i++)
        {
            Monster monster = null;
            Monster lastTarget = null;

            // Taking the highest uniform random weight is a uniform choice among eligible enemies.
            // Only the previous pick is excluded, so three picks over two enemies alternate
            // between them.
            for (int k = 0; k < TargetCount; k++)
            {
                float highestWeight = -1;
                monster = null;
                foreach (Monster item in CombatController.Instance.GetOppositeMonsters(Action.Caster))
                {
                    if (item.IsDead())
                        continue;

                    if (!item.BuffManager.CanApplyDebuff(Debuffs[i], Action.Caster))
                        continue;

                    if (item == lastTarget)
                        continue;

                    float weight = UnityEngine.Random.Range(0f, 1f);
                    if (weight > highestWeight)
                    {
                        monster = item;
                        highestWeight = weight;
                    }
                }

                // When the only eligible enemy is the previous pick it is picked again; when no
                // enemy was ever eligible, nothing is queued.
                if(monster == null && lastTarget != null)
                    monster = lastTarget;

                if (monster != null)
                {
                    DebuffQueueItem debuff = new DebuffQueueItem();
                    debuff.debuffType = Debuffs[i];
                    debuff.target = monster;
                    // Picks are spaced 0.2 apart and debuffs 0.5 apart: the second pick of the
                    // second debuff with ApplyDelay 0.3 lands at 0.3 + 0.2 + 0.5 = 1.0.
                    action.AddToActionQueue(debuff, ApplyDelay + k * 0.2f + i * 0.5f);
                    
                    lastTarget = monster;
                }
            }
        }
	}

    /// <summary>
    /// Called for each target of a damaging action; the debuffs on one target are spaced 0.5 apart
    /// from timer.
    /// </summary>
    void AddToQueue(Monster monster, float timer)
    {
        for (int i = 0; i < Debuffs.Count; i++)
        {
            DebuffQueueItem debuff = new DebuffQueueItem();
            debuff.debuffType = Debuffs[i];
            debuff.target = monster;
            action.AddToActionQueue(debuff, timer + i * 0.5f);
        }
    }

    /// <summary>
    /// ApplyChance 0.5 against a DebuffProbability of 0.8 applies the debuff when the roll is at
    /// most 0.4.
    /// </summary>
    void ApplyDebuff(Monster monster, BuffManager.DebuffType debuffType)
    {
        if (UnityEngine.Random.Range(0f, 1f) > ApplyChance * monster.CurrentStats.DebuffProbability)
            return;

        monster.BuffManager.AddDebuff(Action.Caster, debuffType, Action);
    }
	
	/// <summary>
	/// Joins the debuff names as "A, B &amp; C" and picks text for random targets, a partial chance
	/// or a certain application; mass-target actions continue the previous line after a comma.
	/// </summary>
	public string GetTooltip(BaseAction action)
	{
		string tooltip;
		
		string debuffString = string.Empty;
		
		if (action.TargetType == ETargetType.AllEnemies)
			tooltip = ", ";
		else
			tooltip = Utils.GetTooltipNewLine();
		
		for (int i = 0; i < Debuffs.Count; i++)
		{
			if (i > 0 && i == Debuffs.Count - 1)
				debuffString += " & ";
			else if (i > 0)
				debuffString += ", ";
			
			debuffString += GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(Debuffs[i]), false);
		}
		
		if (Debuffs.Count > 1)
			debuffString = debuffString + GameDefines.GetSpaceChar() + "(" + Utils.LOCA("Debuffs", ELoca.UI) + ")";
		else
			debuffString = debuffString + GameDefines.GetSpaceChar() + "(" + Utils.LOCA("Debuff", ELoca.UI) + ")";


        if (GetComponent<ActionDamage>() == null)
        {
            if (TargetCount > 1)
                tooltip += string.Format(Utils.LOCA("applies {0} to {1} random enemies", ELoca.UI), debuffString, TargetCount.ToString());
            else
                tooltip += string.Format(Utils.LOCA("applies {0} to a random enemy", ELoca.UI), debuffString);
        }
        else if(ApplyChance < 1)
            tooltip += string.Format(Utils.LOCA("{0} chance to apply {1}", ELoca.UI), GameDefines.FormatTextAsInfo((ApplyChance * 100) + "%", false), debuffString);
        else
            tooltip += string.Format(Utils.LOCA("applies {0}", ELoca.UI), debuffString);


		tooltip += ".";
		
		return tooltip;
	}
}
