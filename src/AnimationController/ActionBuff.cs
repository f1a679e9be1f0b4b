/*
 * Queues buffs on the action's targets and applies them later through the action's queue; it also
 * builds the tooltip describing them. Start decides who gets which buff and when, and wraps each
 * one as a BuffQueueItem via AddToQueue. It then notifies the caster's skills, equipment and
 * living allies that the buff step has started. When the action runs an item,
 * BuffQueueItem.Execute calls back into ApplyBuff on this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionBuff : ActionModifier
{
    public List<BuffManager.BuffType> Buffs;

    public float ApplyDelay;

    /// <summary>
    /// Above zero, single-target queuing ignores Buffs and queues this many random buffs instead.
    /// </summary>
    public int RandomBuffCount;

    /// <summary>
    /// At 3, every listed buff goes to every living target. Lower values limit buffs after the
    /// first to that many randomly chosen targets.
    /// </summary>
    public int SecondaryBuffCount = 3;

    private void Start()
    {
        // Only an action with no damage, heal or shield component sets the combo meter to the
        // Buffs type.
        if (GetComponent<ActionDamage>() == null && GetComponent<ActionHeal>() == null && GetComponent<ActionShield>() == null)
            CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Buffs;

        // Self and AllEnemies both buff the caster alone.
        if (Action.TargetType == ETargetType.Self || Action.TargetType == ETargetType.AllEnemies)
            QueueBuffsForSingleTarget(Action.Caster);
        else if (Action.Target is Monster)
            QueueBuffsForSingleTarget((Monster)Action.Target);
        else
        {
            MonsterList ml = (MonsterList)Action.Target;
            int skippedBuffCount = 0;

            for (int i = 0; i < ml.Monsters.Count; i++)
            {
                Monster monster = ml.Monsters[i];
                if (!monster.IsDead())
                {
                    for (int j = 0; j < Buffs.Count; j++)
                    {
                        // Delays stagger by 0.1 s per monster and 0.5 s per buff. With ApplyDelay
                        // 0, monster 2 gets buff 1 at 0.7 s.
                        if (j == 0 || SecondaryBuffCount == 3)
                            AddToQueue(new BuffSourceChain(action, Action.Caster), monster, ApplyDelay + i * 0.1f + j * 0.5f, Buffs[j]);
                        else
                        {
                            // The chance is the number of buffs still to hand out over the
                            // applicable monsters from here on. Example: with SecondaryBuffCount 1
                            // and three applicable monsters, the odds are 1/3, then 1/2, then 1 if
                            // none was picked yet. skippedBuffCount counts picks so far and is
                            // shared by all secondary buffs.
                            if (monster.BuffManager.CanApplyBuff(Buffs[j], Action.Caster) && Random.Range(0, 1f) < (SecondaryBuffCount - skippedBuffCount) / (float) GetAppliableMonsterCount(i, Action.Caster, ml, Buffs[j]))
                            {
                                AddToQueue(new BuffSourceChain(action, Action.Caster), monster, ApplyDelay + i * 0.1f + j * 0.5f, Buffs[j]);
                                skippedBuffCount++;
                            }
                        }
                    }                        
                }
            }
        }

        Action.Caster.SkillManager.OnActionBuffStarted(this);
        Action.Caster.Equipment.OnActionBuffStarted(this);
        foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Action.Caster))
            if (!ally.IsDead())
                ally.SkillManager.OnAllyActionBuffStarted(this);
    }

    private void QueueBuffsForSingleTarget(Monster target)
    {
        if (RandomBuffCount > 0)
        {
            // Random buffs are spaced 0.5 s apart.
            for (int i = 0; i < RandomBuffCount; i++)
                AddToQueue(new BuffSourceChain(action, Action.Caster), target, ApplyDelay + i * 0.5f, BuffManager.BuffType.Random);
        }
        else
        {
            for (int j = 0; j < Buffs.Count; j++)
                AddToQueue(new BuffSourceChain(action, Action.Caster), target, ApplyDelay + j * 0.5f, Buffs[j]);
        }
    }

    private int GetAppliableMonsterCount(int startCounter, Monster caster, MonsterList monsters, BuffManager.BuffType buffType)
    {
        int count = 0;
        // Counts from startCounter, including the current monster, so the denominator shrinks as
        // Start's loop advances.
        for (int i = startCounter; i < monsters.Monsters.Count; i++)
        {
            if (monsters.Monsters[i].BuffManager.CanApplyBuff(buffType, caster))
                count++;
        }
        return count;
    }

    public void AddToQueue(BuffSourceChain source, Monster target, float timer, BuffManager.BuffType buffType = BuffManager.BuffType.Random)
    {
        BuffQueueItem item = new BuffQueueItem();
        item.buffType = buffType;
        item.target = target;
        item.source = source;

        // The timer value is the delay handed to the action queue.
        action.AddToActionQueue(item, timer);
    }

    private void ApplyBuff(BuffSourceChain source, Monster monster, BuffManager.BuffType buffType)
    {
        monster.BuffManager.AddBuff(source, buffType);
        
        // Only buffs landing on keeper monsters register a combo hit.
        if (monster.IsKeeperMonster)
            CombatController.Instance.ComboMeter.TriggerHit();
    }

    public BuffQueueItem GetLastBuffQueueItem()
    {
        // Scans from the end so the most recently queued buff item is returned; returns null if
        // none is queued.
        for (int i = Action.ActionQueue.Count-1; i >= 0; i--)
        {
            BuffQueueItem b = Action.ActionQueue[i] as BuffQueueItem;
            if (b != null)
                return b;
        }

        return null;
    }

    public string GetTooltip(BaseAction action)
    {
        string ret = string.Empty;

        // Starts a new line when the action also has damage, shield or heal text.
        if (action.GetComponent<ActionDamage>() != null || action.GetComponent<ActionShield>() != null || action.GetComponent<ActionHeal>() != null)
            ret += Utils.GetTooltipNewLine();

        string buffString = string.Empty;
        if (RandomBuffCount == 1)
            buffString = Utils.LOCA("a random buff", ELoca.UI);
        else
        {
            if (action.TargetType == ETargetType.SingleAlly || SecondaryBuffCount == 3)
            {
                for (int i = 0; i < Buffs.Count; i++)
                {
                    // Joins names as "A, B and C"; a single name gets no separator.
                    if (i > 0 && i == Buffs.Count - 1)
                        buffString += GameDefines.GetSpaceChar() + GameDefines.GetAndChar() + GameDefines.GetSpaceChar();
                    else if (i > 0)
                        buffString += "," + GameDefines.GetSpaceChar();

                    buffString += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[i]));
                }

                if (Buffs.Count > 1)
                    buffString += " (" + Utils.LOCA("Buffs", ELoca.UI) + ")";
                else
                    buffString += " (" + Utils.LOCA("Buff", ELoca.UI) + ")";
            }
            else
                buffString += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[0])) + " (" + Utils.LOCA("Buff", ELoca.UI) + ")";
        }

        if (action.TargetType == ETargetType.AllAllies)
            ret += string.Format(Utils.LOCA("Applies {0} to whole team", ELoca.UI), buffString);
        else if (action.GetComponent<ActionDamage>() != null)
            ret += string.Format(Utils.LOCA("Applies {0} to itself", ELoca.UI), buffString);
        else
            ret += string.Format(Utils.LOCA("Applies {0}", ELoca.UI), buffString);

        ret += ".";

        // Reads Buffs[1], so Buffs needs at least two entries here. Any count other than 1 is
        // worded as two monsters.
        if (action.TargetType == ETargetType.AllAllies && SecondaryBuffCount < 3)
        {
            ret += "\n";

            buffString = GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[1])) + " (" + Utils.LOCA("Buff", ELoca.UI) + ")";

            if (SecondaryBuffCount == 1)
                ret += string.Format(Utils.LOCA("Applies {0} to a random monster.", ELoca.UI), buffString);
            else
                ret += string.Format(Utils.LOCA("Applies {0} to two random monsters.", ELoca.UI), buffString);
        }

        return ret;
    }

    public class BuffQueueItem : ActionQueueItem
    {
        public BuffManager.BuffType buffType;
        public Monster target;
        public BuffSourceChain source;

        public override void Execute(BaseAction action)
        {
            // Looks up the ActionBuff on the executing action, so that component must still exist
            // when the item runs.
            action.GetComponent<ActionBuff>().ApplyBuff(source, target, buffType);
        }
    }
}
