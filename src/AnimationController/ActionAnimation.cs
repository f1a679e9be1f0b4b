/*
 * Builds tk2d sprite animations at runtime on an action's target, either one per living target or
 * one at the group centre, after an optional Delay. Start plays immediately when Delay is zero;
 * otherwise Update waits for it. Each frame, Update also switches every spawned object to its
 * "end" clip once TriggerEndAnimation has passed, staggered by the object's index.
 * CheckAnimationDeath then hides objects whose animator has stopped. Objects stay in GOs until
 * OnDestroy destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionAnimation : ActionModifier
{    
    public Vector3 Offset = new Vector3(0,0,-1f);
    
    public Color Color = Color.gray;

    public GameObject Animation;

    public EOrientation Orientation;

    public float Delay;

    public bool FlipHorizontally;

    public bool FlipVertically;

    // sometimes an animation is only attached to one enemy either single target or single enemy of an all enemy list target (you can't flip at runtime)
    public bool FlipDependingOnEnemies = true;

    public float MultipleEnemiesDelay;

    public float TriggerEndAnimation;

    public float FadeInTime;

    public int FrameOffset;

    public bool TriggerOnEverySingleTarget = true;

    /// <summary>
    /// An object's index here is both its target index among living monsters and its stagger step
    /// for end clips and fade-ins. Entries are added in target order and never removed, so indices
    /// stay stable.
    /// </summary>
    protected List<GameObject> GOs = new List<GameObject>();

    protected float timer;

    protected int targetCount = 1;
   
    protected virtual void Start()
	{
        if (IsFlippedHorizontally())
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);

        if (Delay == 0)
            PlayAnimations();
    }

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

        foreach (GameObject go in GOs)
        {
            // A TriggerEndAnimation of 0 disables the end switch. Example: with 1 and
            // MultipleEnemiesDelay 0.2, the third object (index 2) switches after 1.4 s. The
            // clip-name check keeps Play("end") from restarting the clip every frame.
            if (TriggerEndAnimation != 0 && timer > TriggerEndAnimation + (GOs.IndexOf(go) * MultipleEnemiesDelay))
            {
                tk2dSpriteAnimator animator = go.GetComponent<tk2dSpriteAnimator>();

                if (animator.CurrentClip.name != "end")
                    animator.Play("end");
            }
        }

        if (Delay != 0)
        {
            if (timer >= Delay)
            {
                Delay = 0;
                PlayAnimations();

                // Resetting the timer here makes end-clip timing count from the spawn rather than
                // from Start.
                timer = 0;
            }
        }

        CheckAnimationDeath();
    }

    protected virtual void CheckAnimationDeath()
    {
        for (int i = GOs.Count - 1; i >= 0; i--)
        {
            // Finished objects are only deactivated, not removed, so the indices of later objects
            // stay valid.
            if (GOs[i].GetComponent<tk2dSpriteAnimator>().Playing == false)
            {
                GOs[i].SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
		for (int i = GOs.Count - 1; i >= 0; i--)
        {
            Destroy(GOs[i]);
        }
    }

    protected virtual void PlayAnimations()
    {
        targetCount = 0;

        if (action.Target is Monster || TriggerOnEverySingleTarget == false)
            PlayAnimation(action.Target as Monster);
        else
            ExecuteOnTargets(PlayAnimation, MultipleEnemiesDelay);
    }

    protected virtual void PlayAnimation(Monster monster)
    {
        GameObject go = new GameObject();

        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        sprite.color = Color;

        tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
        animator.Library = Animation.GetComponent<tk2dSpriteAnimation>();
        // FrameOffset sets the frame the first clip starts on.
        animator.PlayFromFrame(FrameOffset);

        targetCount++;

        Vector3 scale = Vector3.one;

        // A scale of -1 on an axis mirrors the sprite along it.
        if (IsFlippedHorizontally() ^ FlipHorizontally)
            scale.x = -1;

        if (FlipVertically)
            scale.y = -1;

        go.transform.localScale = scale;

        // Must be added before UpdatePosition, which looks up this object's index in GOs to find
        // its monster.
        GOs.Add(go);
        UpdatePosition(go);

        if (FadeInTime > 0)
        {
            int index = GOs.IndexOf(go);
            // Fades from fully transparent to Color. The fade starts index * MultipleEnemiesDelay
            // later, so fade-ins follow the target stagger.
            ColorTween.StartTween(go, GameDefines.ColorAlpha(Color, 0f), Color, FadeInTime, ColorTween.Type.Linear, index * MultipleEnemiesDelay);
        }
    }
    
    protected virtual void UpdatePosition(GameObject go)
    {
        go.transform.position = GetTargetPosition(go) + Offset;
    }

    protected virtual Vector3 GetTargetPosition(GameObject go)
    {
        if (action.Target is Monster)
            return Utils.GetOrientationPosition(action.Target as Monster, Orientation);
        else
        {
            if (TriggerOnEverySingleTarget)
            {
                // Maps the index among living monsters to a list position by skipping dead ones.
                // Example: for [alive, dead, alive] and index 1, the dead entry raises offset to
                // 1, the loop breaks at i = 2, and Monsters[2] is used.
                int index = GOs.IndexOf(go);
                MonsterList monsterList = (MonsterList)action.Target;
                int offset = 0;

                for (int i = 0; i < monsterList.Monsters.Count; i++)
                {
                    if (monsterList.Monsters[i].IsDead())
                        offset++;
                    else if (i - offset == index)
                        break;
                }

                return Utils.GetOrientationPosition(monsterList.Monsters[index + offset], Orientation);
            }
            else
            {
                // One shared animation sits at the average centre of the living monsters.
                MonsterList ml = (MonsterList)action.Target;
                Vector3 center = Vector3.zero;
                int monsterCount = 0;

                foreach (Monster monster in ml.Monsters)
                {
                    if (!monster.IsDead())
                    {
                        center += monster.GetCenterPosition();
                        monsterCount++;
                    }
                }

                center /= monsterCount;
                return center;
            }            
        }
    }
}
