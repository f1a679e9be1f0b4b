/*
 * Runs the player's combat-entry sequence on a StateMachine: a 0.5 s fade-out, a 1.1 s pause whose
 * entry moves the player to the combat position, then a 0.3 s fade-in that raises sprite alpha
 * before settling in Combat. The machine is built in Start and ticked in Update, so StartCombat
 * must not run before Start. StartCombat also queues colour tweens alongside the state timing.
 */
using UnityEngine;

public class PlayerStateManager : MonoBehaviour
{
    public enum States
    {
        Exploring,
        CombatStartFadeout,
        CombatStartPause,
        CombatStartFadein,
        CombatStartFadeinColor,
        Combat
    }
    public StateMachine<States> State { get; private set; }

    private const float CombatStartFadeoutTime = .5F;
    private const float CombatStartPauseTime = 1.1F;
    private const float CombatStartFadeinTime = .3F;

    private PlayerController player;
    private tk2dSprite sprite;

    private void Awake()
    {
        player = GetComponent<PlayerController>();
        sprite = GetComponent<tk2dSprite>();
    }
    private void Start()
    {
        State = new StateMachine<States>();
        // Only these three states get durations and follow-ups; Exploring, CombatStartFadeinColor
        // and Combat have none set here.
        State.GetState(States.CombatStartFadeout).FollowUpState = States.CombatStartPause;
        State.GetState(States.CombatStartFadeout).StateDefaultDuration = CombatStartFadeoutTime;
        State.GetState(States.CombatStartPause).StateEnterFunction = TransitionToCombatPos;
        State.GetState(States.CombatStartPause).FollowUpState = States.CombatStartFadein;
        State.GetState(States.CombatStartPause).StateDefaultDuration = CombatStartPauseTime;

        State.GetState(States.CombatStartFadein).UpdateFunction = StateCombatFadeIn;
        State.GetState(States.CombatStartFadein).FollowUpState = States.Combat;
        State.GetState(States.CombatStartFadein).StateDefaultDuration = CombatStartFadeinTime;
    }
    public void StartCombat()
    {
        State.SetState(States.CombatStartFadeout, CombatStartFadeoutTime);
        player.Animator.Pause();
        ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.White, .2F);
        // The queued tween runs over the same 0.3 s as the fade-in state.
        ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.WhiteZeroA, CombatStartFadeinTime);
    }
    private void Update()
    {
        State.Update();
    }
    private void StateCombatFadeIn()
    {
        // Gray tint whose alpha rises from 0 to 1 with the state's elapsed fraction.
        sprite.color = new Color(.5F, .5F, .5F, State.GetTimePassedInPercent());
    }
    private void TransitionToCombatPos()
    {
        player.Animator.Play("combatIdle");
        player.Animator.Resume();
        // The pre-combat position is stored before the move, which also zeroes velocity.
        player.PreCombatPosition = transform.position;
        player.Physics.SetPlayerPosition(player.CombatPosition, true);
        player.SetDirection(CombatController.Instance.Direction);
    }
}
