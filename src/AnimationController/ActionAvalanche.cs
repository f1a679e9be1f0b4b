/*
 * Spawns a trail of anim elements along the ground, from the caster's position toward the target
 * and past it, at most one per frame. Start fixes the start point, picks the target and extends it
 * by AfterTargetRunOut in the caster's direction. Update then moves a front across that span over
 * TimeToTarget seconds and drops an element every Distance units.
 */
using UnityEngine;

public class ActionAvalanche : ActionModifier
{
    public GameObject AnimElement;

    public float TimeToTarget = 1f;

    public float Distance = 16f;

    public Vector3 Offset;

    public float AfterTargetRunOut = 80f;

    protected int spawnCounter;
    protected float timer;
    private Vector3 start;
    private Vector3 target;
    private float totalDistance;

    void Start()
    {
        start = Action.Caster.transform.position;

        if (Action.Target is Monster)
            target = ((Monster)Action.Target).transform.position;
        else
        {
            MonsterList ml = (MonsterList)Action.Target;
            // Iterating backwards and overwriting leaves the lowest-index living monster as the
            // target.
            for (int i = ml.Monsters.Count - 1; i >= 0; i--)
            {
                if (!ml.Monsters[i].IsDead())
                    target = ml.Monsters[i].transform.position;
            }
        }

        target.x += Action.Caster.Direction * AfterTargetRunOut;

        // Example: start x 0, target x 100, direction 1 and run-out 80 give 180 units. With
        // Distance 16 and TimeToTarget 1, element n becomes due once 16n units are covered, after
        // 16n/180 s.
        totalDistance = Mathf.Abs(start.x - target.x);
    }

    void Update()
    {
        timer += Time.deltaTime;
        float distance = (timer / TimeToTarget) * totalDistance;

        if (distance / Distance >= spawnCounter)
        {
            RaycastHit2D groundHit = Utils.CheckForGround((Vector2)(start + Vector3.right * Action.Caster.Direction * spawnCounter * Distance), 32f - Action.Caster.Sprite.GetUntrimmedBounds().size.y / 2, 64);
            if (groundHit.collider != null)
            {
                Vector3 pos = groundHit.point;
                pos += Offset;
                // Each spawn gets a slightly different depth, so overlapping elements keep a fixed
                // order.
                pos.z -= spawnCounter * 0.001f;

                global::AnimElement.PlayAnimElement(this.AnimElement, pos);
            }

            spawnCounter++;
        }

        // Disabling the component stops Update, which ends the trail.
        if (distance > totalDistance)
            this.enabled = false;
    }
}
