/*
 * Spawns a particle prefab at the action's target: one per living target, optionally staggered, or
 * one at the targets' average position. Start, or the first Update past Delay, triggers
 * PlayParticleEffects. Each spawned object joins particleGOs, and GetTargetPosition maps it to a
 * monster by its index there, caching the choice. Subclasses override UpdatePosition and
 * PlayParticleEffect to add movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionParticle : ActionModifier
{
    public Vector3 Offset;
    public EOrientation Orientation = EOrientation.BottomCenter;
    public Vector3 Rotation;
    public GameObject ParticleEffect;
    public float Delay = 0.0f;
    public bool FlipDependingOnEnemies = false;
    public bool TriggerOnEverySingleTarget = true;
    public float MultipleEnemiesDelay = 0.0f;

    protected List<GameObject> particleGOs = new List<GameObject>();
    /// <summary>
    /// Keeps each per-target particle on the monster first chosen for it, so later deaths do not
    /// shift it to another monster.
    /// </summary>
    protected Dictionary<GameObject, Monster> particleTargets = new Dictionary<GameObject, Monster>();
    protected float timer = 0;
    /// <summary>
    /// Set by PlayParticleEffects to the number of living targets in a list; stays 1 otherwise.
    /// </summary>
    protected int targetCount = 1;
    
    /// <summary>
    /// Mirrors for the player's monsters when combat Direction is -1, and for other monsters when
    /// it is not.
    /// </summary>
    protected bool IsFlippedHorizontally()
    {
        if (FlipDependingOnEnemies)
        {
            bool result = GameController.Instance.Combat.Direction == -1;
            if (!(Action.Caster as Monster).BelongsToPlayer)
            {
                result = !result;
            }
            return result;
        }
        return false;
    }
    protected virtual void Start()
    {
        if (IsFlippedHorizontally())
        {
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);
        }
        if (Delay == 0)
        {
            PlayParticleEffects();
        }
    }

    protected virtual void Update()
    {
        timer += Time.deltaTime;
        // Fires once: Delay is zeroed, and the timer restarts so subclass timing counts from the
        // play.
        if (Delay != 0 && timer >= Delay)
        {
            Delay = 0;
            PlayParticleEffects();
            timer = 0;
        }
    }

    protected void PlayParticleEffects()
    {
        if (action.Target is Monster || !TriggerOnEverySingleTarget)
        {
            PlayParticleEffect();
        }
        else
        {
            MonsterList list = (MonsterList)action.Target;

            targetCount = 0;
            for (int i = 0; i < list.Monsters.Count; i++)
            {
                if (!list.Monsters[i].IsDead())
                {
                    // The immediate case tests the list index, while delays count living targets:
                    // with 0.3 and [dead, alive, alive] the second monster's effect goes through
                    // Timer at 0 s and the third's at 0.3 s.
                    if (i == 0 || MultipleEnemiesDelay == 0)
                    {
                        PlayParticleEffect();
                    }
                    else
                    {
                        Timer.StartTimer(gameObject, MultipleEnemiesDelay * targetCount, PlayParticleEffect, false);
                    }
                    targetCount++;
                }
            }
        }
    }

    protected virtual void PlayParticleEffect()
    {
        GameObject go = Instantiate(ParticleEffect);
        go.transform.Rotate(Rotation);

        if (IsFlippedHorizontally())
        {
            go.transform.Rotate(new Vector3(0, 180, 0));
        }

        go.AddComponent<ParticleAutoDestroyer>();

        // Added before UpdatePosition because GetTargetPosition finds the target from the object's
        // place in this list.
        particleGOs.Add(go);

        UpdatePosition(go);

        ParticleActionModifier modifier = go.GetComponent<ParticleActionModifier>();
        if (modifier != null)
        {
            modifier.Target = GetTargetPosition(go);
            modifier.Initiator = action.Caster;
        }
    }

    protected virtual void UpdatePosition(GameObject particleGO)
    {
        particleGO.transform.position = GetTargetPosition(particleGO) + Offset;
    }

    protected Vector3 GetTargetPosition(GameObject particleGO)
    {
        if (action.Target is Monster)
        {
            return Utils.GetOrientationPosition((Monster)action.Target, Orientation);
        }
        else
        {
            if (TriggerOnEverySingleTarget)
            {
                MonsterList list = (MonsterList)action.Target;

                Monster cachedTarget;
                if (particleTargets.TryGetValue(particleGO, out cachedTarget))
                {
                    return Utils.GetOrientationPosition(cachedTarget, Orientation);
                }

                int index = particleGOs.IndexOf(particleGO);
                int offset = 0;

                // Counts dead entries so the nth particle lands on the nth living monster: index 1
                // over [alive, dead, alive] raises the bound to 2 and picks the third monster.
                for (int i = 0; i <= index + offset; i++)
                {
                    if (list.Monsters[i].IsDead())
                    {
                        offset++;
                    }
                }

                particleTargets[particleGO] = list.Monsters[index + offset];
                return Utils.GetOrientationPosition(list.Monsters[index + offset], Orientation);
            }
            else
            {
                MonsterList list = (MonsterList)action.Target;
                Vector3 position = Vector3.zero;

                int counter = 0;
                foreach (Monster monster in list.Monsters)
                {
                    if (!monster.IsDead())
                    {
                        position += Utils.GetOrientationPosition(monster, Orientation);
                        counter++;
                    }
                }

                // Average position of the living targets.
                position /= counter;

                return position;
            }
        }
    }
}
