/*
 * Wraps a list of monsters as one target; ToString reports which side it is by comparing it with
 * the controller's enemy list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterList : ITargetable
{
    public List<Monster> Monsters { get; set; }
    
    public MonsterList(List<Monster> monsters)
    {
        Monsters = monsters;
    }

    public override string ToString()
    {
        return CombatController.Instance.TargetEnemies == this ? "Enemies" : "Allies";
    }
}
