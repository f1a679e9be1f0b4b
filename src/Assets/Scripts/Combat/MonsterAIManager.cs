/*
 * Builds each enemy turn. StartTurn resets every enemy AI, gathers one pool entry per action of
 * each living monster, then tries every ordering of the pool and keeps the highest-scoring one as
 * MonsterOrder. StartMonsterAction and IncreaseCurrentAction then walk MonsterOrder one entry at a
 * time, with each monster's StartPickedAction reading its entry through GetCurrentAction.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterAIManager : AbstractMonsterAIManager
{
    public struct ActionPoolEntry
    {
        public Monster Monster;
        public BaseAction PickedAction;
        public int HitsCount;
        public float DamageScore;
        public int TurnOrder;
    }
    
    private List<ActionPoolEntry> TempOrder = new List<ActionPoolEntry>();
    private float bestScore;
    private int currentActionIndex;

    public List<ActionPoolEntry> MonsterOrder { get; protected set; }
    public List<ActionPoolEntry> ActionPool { get; protected set; }

    /// <summary>
    /// Returns false once every entry has run. Otherwise it selects the monster and starts its
    /// action after a 0.3 second timer.
    /// </summary>
    public override bool StartMonsterAction()
    {
        if (currentActionIndex < MonsterOrder.Count)
        {
            CombatController.Instance.SelectMonster(MonsterOrder[currentActionIndex].Monster);
            Timer.StartTimer(gameObject, 0.3f, MonsterOrder[currentActionIndex].Monster.AI.StartPickedAction, false);
            return true;
        }
        return false;
    }

    public BaseAction GetCurrentAction()
    {
        return MonsterOrder[currentActionIndex].PickedAction;
    }

    public void IncreaseCurrentAction()
    {
        currentActionIndex++;
    }

    public override void StartTurn()
    {
        MonsterOrder.Clear();

        currentActionIndex = 0;
        foreach (Monster monster in CombatController.Instance.Enemies)
        {
            monster.AI.ResetAI();
        }

        foreach (Monster monster in CombatController.Instance.Enemies)
        {
            if (monster.IsDead() == false)
            {
                // Picks are made one at a time and added to ActionPool right away, because
                // RateAction checks the pool to avoid repeated lines.
                for (int i = 0; i < monster.CurrentStats.actionCount; i++)
                {
                    ActionPoolEntry order;
                    order.PickedAction = monster.AI.PickAction();
                    order.Monster = monster;
                    order.HitsCount = monster.AI.HitsCount;
                    order.DamageScore = monster.AI.DamageScore;
                    order.TurnOrder = monster.AI.OrderInTurn;
                    ActionPool.Add(order);
                }
            }
        }

        bestScore = -10000;
        // Tries all n! orders, so 4 entries give 24 orders to score.
        IterateActions();

        ActionPool.Clear();
    }

    /// <summary>
    /// Backtracking: each entry is moved into TempOrder and the rest is recursed on, then the entry
    /// is put back at the same index, so ActionPool is unchanged once the loop finishes.
    /// </summary>
    private void IterateActions()
    {
        for (int i = 0; i < ActionPool.Count; i++)
        {
            TempOrder.Add(ActionPool[i]);
            ActionPool.RemoveAt(i);
            if (ActionPool.Count > 0)
            {
                IterateActions();
            }
            else
            {
                CheckScore();
            }
            ActionPool.Insert(i, TempOrder[TempOrder.Count - 1]);
            TempOrder.RemoveAt(TempOrder.Count - 1);
        }
    }

    private void CheckScore()
    {
        float score = 0;
        float accumulatedHits = 0;
        for (int i = 0; i < TempOrder.Count; i++)
        {
            ActionPoolEntry entry = TempOrder[i];

            // Later actions gain 5% damage per earlier hit. For A (damage 30, hits 2) and B
            // (damage 20, hits 1), A then B scores 30 + 22 = 52 and B then A scores 51.5, so A
            // goes first.
            score += entry.DamageScore * (1f + accumulatedHits / 20f);
            accumulatedHits += entry.HitsCount;

            // An entry with a required slot that lands elsewhere costs 10000, which outweighs any
            // normal score.
            if(entry.TurnOrder != -1 && entry.TurnOrder != i)
            {
                score -= 10000;
            }
        }

        // Strict comparison keeps the first order found when scores tie.
        if (score > bestScore)
        {
            bestScore = score;
            MonsterOrder.Clear();
            MonsterOrder.AddRange(TempOrder);
        }
    }

    /// <summary>
    /// The lists are created here, so StartTurn only works after Start has run.
    /// </summary>
    private void Start()
    {
        MonsterOrder = new List<ActionPoolEntry>();
        ActionPool = new List<ActionPoolEntry>();
    }

    private void Update()
    {

    }
}
