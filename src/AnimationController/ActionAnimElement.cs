/*
 * Spawns an anim-element prefab on an action's target after a delay. It goes on a single monster,
 * on the centre of a target list's living monsters, or once per target through ExecuteOnTargets.
 * Awake creates GOs, Start mirrors the offset when the view is flipped, and Update fires
 * PlayAnimElements once the timer reaches Delay. Each spawned element gets the caster, target,
 * overrides, rotation and a tint, and is recorded in GOs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionAnimElement : ActionModifier
{
    public GameObject AnimElement;

    public Vector3 Offset = new Vector3(0, 0, 0);

    public Color Color = Color.gray;

    public float Rotation;

    public EOrientation Orientation;

    public float Delay;

    public bool FlipHorizontally;

    public bool FlipVertically;

    // sometimes an animation is only attached to one enemy either single target or single enemy of an all enemy list target (you can't flip at runtime)
    public bool FlipDependingOnEnemies = true;

    public float MultipleEnemiesDelay;

    public bool TriggerOnEverySingleTarget = true;

    public List<AnimElementOverride> Overrides;

    public List<GameObject> GOs { get; protected set; }

    protected float timer;

    protected int targetCount = 1;

    protected bool triggeredAnimElement;

    protected override void Awake()
    {
        base.Awake();
        GOs = new List<GameObject>();
    }

    protected virtual void Start()
    {
        if (IsFlippedHorizontally())
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);
    }

    /// <summary>
    /// Flips when exactly one of two conditions holds: the combat direction is -1, or the caster
    /// does not belong to the player. When both hold, the two toggles cancel and the result is
    /// false. With FlipDependingOnEnemies off the result is always false.
    /// </summary>
    protected bool IsFlippedHorizontally()
    {
        bool ret = false;

        if (FlipDependingOnEnemies)
        {
            if (GameController.Instance.Combat.Direction == -1)
                ret = !ret;

            if (!Action.Caster.BelongsToPlayer)
                ret = !ret;
        }

        return ret;
    }

    protected virtual void Update()
    {
        timer += Time.deltaTime;

        // triggeredAnimElement makes this fire only once. Zeroing Delay and timer afterwards
        // leaves the timer counting from the spawn.
        if (timer >= Delay && !triggeredAnimElement)
        {
            Delay = 0;
            PlayAnimElements();
            timer = 0;
            triggeredAnimElement = true;
        }
    }

    protected virtual void PlayAnimElements()
    {
        targetCount = 0;

        // When the target is a list and TriggerOnEverySingleTarget is off, the cast yields null.
        // GetTargetPosition treats null as the centre of the living monsters.
        if (action.Target is Monster || TriggerOnEverySingleTarget == false)
            PlayAnimElement(action.Target as Monster);
        else
            ExecuteOnTargets(PlayAnimElement, MultipleEnemiesDelay);
    }

    protected virtual void PlayAnimElement(Monster monster)
    {
        Vector3 pos = GetTargetPosition(monster) + Offset;

        // The XOR lets the FlipHorizontally setting invert whatever the combat-side flip decided.
        AnimElement elem = global::AnimElement.PlayAnimElement(this.AnimElement, pos, IsFlippedHorizontally() ^ FlipHorizontally, FlipVertically);
        elem.Caster = this.action.Caster;
        elem.Target = monster;

        foreach (AnimElementOverride aeo in Overrides)
            aeo.Apply(elem);

        targetCount++;

        elem.transform.Rotate(new Vector3(0,0,Rotation));
        GOs.Add(elem.gameObject);

        tk2dBaseSprite sprite = elem.gameObject.GetComponent<tk2dBaseSprite>();
        // Each RGB channel is scaled by twice the tint while alpha is not doubled. The default
        // gray (0.5) therefore leaves the sprite's colour unchanged, and white doubles it.
        if (sprite != null)
            sprite.color = new Color(sprite.color.r * Color.r * 2, sprite.color.g * Color.g * 2, sprite.color.b * Color.b * 2, sprite.color.a * Color.a);
    }

    protected virtual Vector3 GetTargetPosition(Monster monster)
    {
        if (monster != null)
            return Utils.GetOrientationPosition(monster, Orientation);
        else
        {
            MonsterList ml = (MonsterList)action.Target;
            Vector3 center = Vector3.zero;
            int monsterCount = 0;

            foreach(Monster m in ml.Monsters)
            {
                if (!m.IsDead())
                {
                    center += m.GetCenterPosition();
                    monsterCount++;
                }
            }

            center /= monsterCount;
            return center;
        }
    }
}
