/*
 * Drives one Monster through a combat turn and through death with a timed StateMachine.
 * StartAction enters MovingForAttack, whose timeout plays the attack animation and start effect.
 * StartAttackEffect's timeout then creates and starts the action, and ActionFinished sends the
 * monster back through MovingAfterAttack to Idle. StartDying runs the intro, then the particle
 * phase that clips the sprite away from the top, then the outro before Dead; Revive returns the
 * monster to Idle. Position changes are PositionTween jumps between CombatPos and a point
 * AttackMovingDistance ahead along Direction.
 */
using UnityEngine;
using System;

public class MonsterStateManager : MonoBehaviour
{
    public enum States
    {
        CombatStartDelay,
        Idle,
        MovingForAttackDelay,
        MovingForAttack,
        StartAttackEffect,
        Attacking,
        MovingAfterAttack,
        IsDyingIntro,
        IsDyingParticle,
        IsDyingOutro,
        PhoenixAffinityAnimation,
        Dead,
    }

    /// <summary>
    /// How long does the character have to wait (after other is dead / everyone is ready / combat starts) to start his attack
    /// </summary>
    private const float MovingForAttackDelayTime = 0.3f;

    private const float MovingForAttackTime = 0.3f;

    private const float StartAttackEffectTime = 0.8f;

    private const float MovingAfterAttackTime = 0.3f;

    private const float DyingIntroTime = 0.25f;

    private const float DyingParticleTime = 1f;

    private const float DyingOutroTime = 0.25f;

    /// <summary>
    /// Sets how many world units the monster steps forward along Direction. With Direction -1 and
    /// CombatPos at x 20, the attack point is at x 12.
    /// </summary>
    private const float AttackMovingDistance = 8;

    public StateMachine<States> State
    {
        get;
        private set;
    }

    private tk2dClippedSprite sprite;
    private Monster monster;
    private GameObject dyingParticle;
    /// <summary>
    /// StartTauntRedirect sets this flag and JumpBackAfterRedirect clears it, so the jump back only
    /// follows a redirect jump.
    /// </summary>
    private bool isRedirectingDamage = false;

    /// <summary>
    /// State is created here, before Start fills in its durations, follow-up states and callbacks.
    /// </summary>
    private void Awake()
    {
        sprite = GetComponent<tk2dClippedSprite>();
        State = new StateMachine<States>();
        monster = GetComponent<Monster>();
    }

    private void Start()
    {
        State.GetState(States.CombatStartDelay).FollowUpState = States.Idle;
        State.GetState(States.MovingForAttackDelay).FollowUpState = States.MovingForAttack;
        State.GetState(States.MovingForAttackDelay).StateDefaultDuration = MovingForAttackDelayTime;
        State.GetState(States.MovingForAttack).FollowUpState = States.StartAttackEffect;
        State.GetState(States.MovingForAttack).StateDefaultDuration = MovingForAttackTime;
        State.GetState(States.MovingForAttack).TimeoutFunction = OnMovingForAttackFinished;
        State.GetState(States.StartAttackEffect).FollowUpState = States.Attacking;
        State.GetState(States.StartAttackEffect).StateDefaultDuration = StartAttackEffectTime;
        State.GetState(States.StartAttackEffect).TimeoutFunction = OnStartAttackEffectFinished;
        State.GetState(States.MovingAfterAttack).StateDefaultDuration = MovingAfterAttackTime;
        State.GetState(States.MovingAfterAttack).FollowUpState = States.Idle;
        State.GetState(States.IsDyingIntro).StateDefaultDuration = DyingIntroTime;
        State.GetState(States.IsDyingIntro).FollowUpState = States.IsDyingParticle;
        State.GetState(States.IsDyingParticle).StateDefaultDuration = DyingParticleTime;
        State.GetState(States.IsDyingParticle).UpdateFunction = UpdateDyingParticle;
        State.GetState(States.IsDyingOutro).StateDefaultDuration = DyingOutroTime;
        State.GetState(States.IsDyingOutro).FollowUpState = States.Dead;
        State.GetState(States.PhoenixAffinityAnimation).StateDefaultDuration = 1f;
        State.GetState(States.PhoenixAffinityAnimation).FollowUpState = States.Idle;
    }

    private void Update()
    {
        State.Update();

        // Once the monster is idle, the health bar is turned on, but only for player monsters or
        // in online battles.
        if (State.IsState(States.Idle) && monster.HealthBar != null && !monster.HealthBar.gameObject.activeSelf)
        {
            if (monster.BelongsToPlayer || CombatController.Instance.CurrentEncounter.IsOnlineBattle)
            {
                ShowHealthbar();
            }
        }
    }

    public void ShowHealthbar()
    {
        monster.HealthBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// CalculateCurrentStats runs before MaxHealth and MaxMana are read. Resetting clipTopRight
    /// undoes any clipping left over from the dying animation.
    /// </summary>
    public void StartCombat()
    {
        // Set everything to default
        monster.CalculateCurrentStats();
        monster.CurrentHealth = monster.MaxHealth;
        monster.Shield = 0;
        monster.CurrentMana = monster.MaxMana;

        Debug.Log("State Manager Set Current Mana: " + monster.MaxMana);

        State.SetState(States.Idle);

        sprite.clipTopRight = Vector2.one;
    }

    public void StartAction()
    {
        State.SetState(States.MovingForAttack);
        PositionTween.StartTween(gameObject, monster.CombatPos, monster.CombatPos + monster.Direction * AttackMovingDistance * Vector3.right, MovingForAttackTime, PositionTween.Type.Linear).JumpOffset = 5f;

        // Time.timeScale is global in Unity, so the combat speed option scales every time-scaled
        // update in the game, not only this monster's.
        Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
    }

    public void StartTauntRedirect(Monster redirectMonster)
    {
        // A Redirect buff on redirectMonster that sends damage to this monster is removed first.
        RedirectBuff redirectBuff = redirectMonster.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Redirect) as RedirectBuff;
        if (redirectBuff != null && redirectBuff.RedirectTo == monster)
        {
            redirectMonster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Redirect, 0, false);
        }

        Vector3 newTarget = redirectMonster.CombatPos + Vector3.down * redirectMonster.FlyingOffset;
        // The target sits 10 units ahead along Direction and is raised by half the height
        // difference, rounded. With heights 32 and 24 the raise is 4, and z is lowered by 0.3.
        newTarget += new Vector3(10 * monster.Direction, Mathf.RoundToInt((monster.Sprite.GetUntrimmedBounds().size.y - redirectMonster.Sprite.GetUntrimmedBounds().size.y) / 2), -0.3f);
        PositionTween.StartTween(gameObject, monster.CombatPos, newTarget, MovingForAttackTime, PositionTween.Type.Linear).JumpOffset = 5f;
        isRedirectingDamage = true;
    }

    public void JumpBackAfterRedirect()
    {
        if (isRedirectingDamage && !IsDyingAnimation())
        {
            // There is no jump back while a dying animation plays, and the flag is cleared either
            // way.
            PositionTween.StartTween(gameObject, transform.position, monster.CombatPos, MovingForAttackTime, PositionTween.Type.Linear).JumpOffset = 5f;
        }
        isRedirectingDamage = false;
    }

    public void StartDying()
    {
        monster.HealthBar.Hide();

        if (monster.Animator.GetClipByName("hit") != null)
        {
            monster.Animator.Play("hit");
        }
        // Tints from gray to white over the intro. Revive later fades the sprite back in from the
        // transparent state that UpdateDyingParticle leaves.
        ColorTween.StartTween(gameObject, Color.gray, Color.white, DyingIntroTime);
        State.SetState(States.IsDyingIntro);

        monster.LastUsedActionElement = EElement.Neutral;
        foreach (ParticleSystem particle in monster.ParticleEffects)
        {
            particle.Stop();
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterDying, 0.75f);

        if (GetComponent<ChampionVisual>() != null)
        {
            GetComponent<ChampionVisual>().StartDying();
        }

        // Only opponents that are still alive are told about this death.
        foreach (Monster opponent in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!opponent.IsDead())
            {
                opponent.SkillManager.OnEnemyDeath(this.monster);
            }
        }

        monster.ClearRedirects();

        // Only keeper monsters lose all their buffs on death.
        if (monster.IsKeeperMonster)
        {
            monster.BuffManager.RemoveAllBuffs();
        }
    }

    public void Revive()
    {
        monster.Animator.Play("idle");
        // Fades in from fully transparent white over 0.75 seconds, then tints to gray over another
        // 0.75 seconds.
        ColorTween.StartTween(gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), 0.75f);
        ColorTween.QueueTween(gameObject, new Color(1f, 1f, 1f, 1f), Color.gray, 0.75f);
        State.SetState(States.Idle);
        foreach (ParticleSystem particle in monster.ParticleEffects)
        {
            particle.Play();
        }
    }

    public bool IsDyingAnimation()
    {
        // Phoenix affinity counts as a dying animation. During it, ActionFinished keeps the
        // current state and JumpBackAfterRedirect skips its jump.
        return State.IsState(States.IsDyingIntro) || State.IsState(States.IsDyingParticle) || State.IsState(States.IsDyingOutro) || State.IsState(States.PhoenixAffinityAnimation);
    }

    /// <summary>
    /// Runs each frame of IsDyingParticle, which has no follow-up state. This method itself moves
    /// on to IsDyingOutro when the elapsed share of the phase reaches 1.
    /// </summary>
    public void UpdateDyingParticle()
    {
        if (dyingParticle == null)
        {
            dyingParticle = Instantiate(Prefabs.Instance.MonsterDyingEffectNormal);
            dyingParticle.AddComponent<ParticleAutoDestroyer>();
        }

        float percent = State.GetTimePassedInPercent();
        // The top of the clip moves from maxHeight to minHeight over the phase. With zero arrow
        // and center offsets these are 1 and 0, so at percent 0.5 the top half is clipped away.
        float maxHeight = Mathf.Min(1f, 1f + monster.GetArrowOffset().y / monster.Sprite.GetUntrimmedBounds().size.y + monster.CenterOffset.y);
        float minHeight = Mathf.Max(0f, -monster.GetArrowOffset().y / monster.Sprite.GetUntrimmedBounds().size.y + monster.CenterOffset.y);
        sprite.clipTopRight = new Vector2(1f, maxHeight - (maxHeight - minHeight) * percent);

        // The particle follows the clip edge: it starts half a sprite height below the transform,
        // rises by the unclipped fraction of the height, and sits 0.1 lower in z.
        Vector3 particlePosition = transform.position + Vector3.down * sprite.GetUntrimmedBounds().size.y / 2;
        particlePosition.y += (maxHeight - (maxHeight - minHeight) * percent) * sprite.GetUntrimmedBounds().size.y;
        particlePosition.z -= 0.1f;
        dyingParticle.transform.position = particlePosition;

        if (percent >= 1)
        {
            State.SetState(States.IsDyingOutro);
            // The clip is reset and the sprite made fully transparent, so the sprite stays
            // invisible but ready for StartCombat or Revive. Clearing dyingParticle makes the next
            // death create a new effect.
            sprite.clipTopRight = Vector2.one;
            sprite.color = new Color(1f, 1f, 1f, 0f);
            dyingParticle = null;
            transform.position = monster.CombatPos;
        }
    }

    public void ActionFinished()
    {
        monster.SkillManager.OnActionFinished(monster.CurrentAction);
        monster.BuffManager.OnActionFinished(monster.CurrentAction);
        monster.UsedActions.Add(monster.CurrentActionClass);
        monster.CurrentAction = null;
        monster.CalculateCurrentStats();

        // A monster that started dying during its action keeps its dying state, but the jump back
        // below still plays.
        if (!IsDyingAnimation())
        {
            State.SetState(States.MovingAfterAttack);
        }

        PositionTween.StartTween(gameObject, monster.CombatPos + monster.Direction * AttackMovingDistance * Vector3.right, monster.CombatPos, MovingForAttackTime, PositionTween.Type.Linear).JumpOffset = 5f;
        CombatUIController.Instance.ActionTitle.Hide();
        CombatController.Instance.ComboMeter.ActionFinished();
        GameController.Instance.Combat.MonsterActionFinished();

        monster.PlayAnimation("idle");
    }

    private void OnMovingForAttackFinished()
    {
        ActionStartEffect startEffect = GetComponent<ActionStartEffect>();
        if (startEffect == null)
        {
            startEffect = gameObject.AddComponent<ActionStartEffect>();
        }
        startEffect.StartAction();

        CombatUIController.Instance.ActionTitle.Show(monster.CurrentActionClassOriginal);
        ColorTween.StartTween(gameObject, Color.gray, Color.white, 0.6f, ColorTween.Type.PulseOnce, 0.1f);

        if (monster.CurrentActionClass.SpecialAttackAnimation)
        {
            monster.PlayAnimation("attackSpecial");
        }
        else
        {
            monster.PlayAnimation("attack");
        }
    }

    private void OnStartAttackEffectFinished()
    {
        // The action runs on a clone made by Instantiate, not on CurrentActionClass, which
        // ActionFinished later adds to UsedActions.
        monster.CurrentAction = Instantiate(monster.CurrentActionClass);
        monster.SkillManager.OnActionStarted(monster.CurrentAction);
        monster.CurrentAction.StartAction(monster, monster.ActionTarget);
    }

    public void StartPhoenixAffinity()
    {
        State.SetState(States.PhoenixAffinityAnimation);
    }
}
