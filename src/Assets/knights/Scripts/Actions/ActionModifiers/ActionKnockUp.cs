/*
 * Throws each target up by Strength and drops it back: a decelerated rise over 30% of Duration,
 * then an accelerated fall over 50% after a 20% pause.
 */
using UnityEngine;

public class ActionKnockUp : ActionModifier
{
    public float Strength = 20;
    public float Duration = 1.0f;
    public float PerEnemyDelay = 0.2f;
    public float Delay = 0;

    int counter = 0;

    void LaunchMonster(Monster monster)
    {
        PositionTween.StartTween(monster.gameObject, monster.transform.position, monster.transform.position + Vector3.up * Strength, Duration * 0.3f, PositionTween.Type.Decelerated, Delay + counter * PerEnemyDelay);
        PositionTween.QueueTween(monster.gameObject, monster.transform.position + Vector3.up * Strength, monster.transform.position, Duration * 0.5f, PositionTween.Type.Accelerated, Duration * 0.2f);
        // Later targets start PerEnemyDelay apart on top of Delay.
        counter++;
    }

    void Start()
    {
        ExecuteOnTargets(LaunchMonster);
    }

    void Update()
    {
    }
}
