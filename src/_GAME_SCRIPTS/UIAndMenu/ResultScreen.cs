/*
 * Runs the post-combat result panel. StartResultScreen collapses every row vertically, fills in
 * the captions and loot labels, and starts staggered grow-in tweens. A state machine built in
 * Awake then counts each score up in turn (difficulty, turns, health, buffs, overkill, total),
 * reveals the earned stars one by one, and waits in Idle. Update drives that machine and animates
 * the colours of revealed stars. A continue press either skips straight to the final values or,
 * from Idle, grants the reward. Close shrinks the panel, and the Closing timeout deactivates it
 * and tells the combat controller. Every figure is read from
 * GameController.Instance.Combat.CombatResult.
 */
using System;
using UnityEngine;
public class ResultScreen : MonoBehaviour
{
  [SerializeField]
  private tk2dBaseSprite UpperBG;
  [SerializeField]
  private tk2dBaseSprite MiddleBG;
  [SerializeField]
  private tk2dTextMesh TextDifficulty;
  [SerializeField]
  private tk2dTextMesh TextDifficultyValue;
  [SerializeField]
  private tk2dTextMesh TextTurnsCaption;
  [SerializeField]
  private tk2dTextMesh TextTurns;
  [SerializeField]
  private tk2dTextMesh TextTurnsValue;
  [SerializeField]
  private tk2dTextMesh TextHealth;
  [SerializeField]
  private tk2dTextMesh TextHealthPercent;
  [SerializeField]
  private tk2dTextMesh TextHealthValue;
  [SerializeField]
  private tk2dTextMesh TextOverkill;
  [SerializeField]
  private tk2dTextMesh TextOverkillPercent;
  [SerializeField]
  private tk2dTextMesh TextOverkillValue;
  [SerializeField]
  private tk2dTextMesh TextBuffs;
  [SerializeField]
  private tk2dTextMesh TextBuffsValue;
  [SerializeField]
  private tk2dTextMesh TextTotal;
  [SerializeField]
  private tk2dTextMesh TextTotalValue;
  [SerializeField]
  private tk2dTextMesh TextRareLoot;
  [SerializeField]
  private tk2dTextMesh TextRareLootValue;
  [SerializeField]
  private tk2dTextMesh TextGoldBonus;
  [SerializeField]
  private tk2dTextMesh TextGoldBonusValue;
  [SerializeField]
  private tk2dBaseSprite[] Stars;
  [SerializeField]
  private AudioClip SFXAddPoints;
  [SerializeField]
  private AudioClip SFXAddStar;
  /// <summary>
  /// Sprite on this same object, fetched in Awake. It is the outer background that
  /// StartResultScreen grows open and Close shrinks shut.
  /// </summary>
  private tk2dBaseSprite mainBG;
  /// <summary>
  /// Built in Awake; its states must be configured before StartResultScreen or Update use it.
  /// </summary>
  private StateMachine<ResultScreen.States> state;
  /// <summary>
  /// Reset in StartResultScreen. It only feeds the sine phase of the star colour animation in
  /// Update.
  /// </summary>
  private float dTimeAccumulated;
  /// <summary>
  /// Number of stars revealed so far. AddingStars raises it one at a time, and a skip sets it
  /// straight to StarsGained. Update colours only stars below this count.
  /// </summary>
  private int starsAdded;

  private void Awake()
  {
    this.mainBG = this.GetComponent<tk2dBaseSprite>();
    // Chains the reveal: StartDelay (0.8s) leads to five 0.25s counting states, then
    // IncrementTotal (0.45s), for 2.5s in all before stars appear. Hidden, Idle and Reward get no
    // duration here, so they hold until input or code changes them.
    this.state = new StateMachine<ResultScreen.States>();
    this.state.GetState(ResultScreen.States.StartDelay).StateDefaultDuration = 0.8f;
    this.state.GetState(ResultScreen.States.StartDelay).FollowUpState = ResultScreen.States.IncrementDifficulty;
    this.state.GetState(ResultScreen.States.IncrementDifficulty).StateDefaultDuration = 0.25f;
    this.state.GetState(ResultScreen.States.IncrementDifficulty).UpdateFunction = new StateFunction(this.IncrementDifficulty);
    this.state.GetState(ResultScreen.States.IncrementDifficulty).FollowUpState = ResultScreen.States.IncrementTurns;
    this.state.GetState(ResultScreen.States.IncrementTurns).StateDefaultDuration = 0.25f;
    this.state.GetState(ResultScreen.States.IncrementTurns).UpdateFunction = new StateFunction(this.IncrementTurns);
    this.state.GetState(ResultScreen.States.IncrementTurns).FollowUpState = ResultScreen.States.IncrementHealth;
    this.state.GetState(ResultScreen.States.IncrementHealth).StateDefaultDuration = 0.25f;
    this.state.GetState(ResultScreen.States.IncrementHealth).UpdateFunction = new StateFunction(this.IncrementHealth);
    this.state.GetState(ResultScreen.States.IncrementHealth).FollowUpState = ResultScreen.States.IncrementBuffs;
    this.state.GetState(ResultScreen.States.IncrementBuffs).StateDefaultDuration = 0.25f;
    this.state.GetState(ResultScreen.States.IncrementBuffs).UpdateFunction = new StateFunction(this.IncrementBuffs);
    this.state.GetState(ResultScreen.States.IncrementBuffs).FollowUpState = ResultScreen.States.IncrementOverkill;
    this.state.GetState(ResultScreen.States.IncrementOverkill).StateDefaultDuration = 0.25f;
    this.state.GetState(ResultScreen.States.IncrementOverkill).UpdateFunction = new StateFunction(this.IncrementOverkill);
    this.state.GetState(ResultScreen.States.IncrementOverkill).FollowUpState = ResultScreen.States.IncrementTotal;
    this.state.GetState(ResultScreen.States.IncrementTotal).StateDefaultDuration = 0.45f;
    this.state.GetState(ResultScreen.States.IncrementTotal).UpdateFunction = new StateFunction(this.IncrementTotal);
    // IncrementTotal leaves through a timeout function instead of a follow-up state, because the
    // AddingStars duration depends on the star count (see IncrementTotalFinished).
    this.state.GetState(ResultScreen.States.IncrementTotal).TimeoutFunction = new StateFunction(this.IncrementTotalFinished);
    this.state.GetState(ResultScreen.States.AddingStars).UpdateFunction = new StateFunction(this.AddingStars);
    // AddingStars gets no default duration; its length is passed in by IncrementTotalFinished,
    // after which the panel settles in Idle.
    this.state.GetState(ResultScreen.States.AddingStars).FollowUpState = ResultScreen.States.Idle;
    this.state.GetState(ResultScreen.States.Closing).StateDefaultDuration = 0.1f;
    // The 0.1s Closing duration matches the 0.1s shrink tween started in Close, so the panel
    // deactivates just as the background reaches zero height.
    this.state.GetState(ResultScreen.States.Closing).TimeoutFunction = new StateFunction(this.ClosingStateTimeout);
  }

  private void Start()
  {
    // Deactivates the panel on its first active frame so it stays hidden until StartResultScreen
    // shows it. Awake has already built the state machine by then.
    this.gameObject.SetActive(false);
  }

  public void Close()
  {
    UIController.Instance.ShadeLayer.Hide(this.gameObject);
    // Entering Closing makes further continue presses in Update return early, so the panel cannot
    // be skipped or re-opened while it shrinks.
    this.state.SetState(ResultScreen.States.Closing, 0.0f);
    ScaleTween.StartTween(this.mainBG.gameObject, new Vector2(1f, 1f), new Vector2(1f, 0.0f), 0.1f, ScaleTween.Type.Linear, 0.0f);
  }

  private void Update()
  {
    // The state machine is advanced before the input check, so a skip in this frame overrides
    // whatever the current state function just wrote.
    this.state.Update();
    this.dTimeAccumulated += Time.deltaTime;
    // Gives each revealed star a flickering colour. Normal stars are orange: green channel 0.3 ±
    // 0.1 on a sine with frequency 3+index and phase index (star 0: sin(3t), green between 0.2 and
    // 0.4). Star 5 uses sin(7t) and a teal tint with green 0.45 ± 0.05 and blue 0.4 ± 0.1. All
    // these colours have alpha 1, which also makes star 5 visible.
    for (int index = 0; index < GameController.Instance.Combat.CombatResult.StarsGained; ++index)
    {
      if (index < this.starsAdded)
      {
        float f = index != 5 ? Mathf.Sin(this.dTimeAccumulated * (float) (3 + index) + (float) index) : Mathf.Sin(this.dTimeAccumulated * 7f);
        this.Stars[index].color = index != 5 ? new Color(0.5f, (float) (0.300000011920929 + 0.100000001490116 * (double) f), 0.0f) : new Color(0.15f, (float) (0.449999988079071 + 0.0500000007450581 * (double) f), (float) (0.400000005960464 + 0.100000001490116 * (double) f));
      }
    }
    // Continue is honoured only while the game state allows combat input.
    if (GameController.Instance.GameState.IsInputAllowed(GameStateManager.GameStates.Combat) && InputController.Instance.GetContinueDown())
    {
      // From Idle a press moves to Reward and grants the reward through CombatController.
      if (this.state.IsState(ResultScreen.States.Idle))
      {
        this.state.SetState(ResultScreen.States.Reward, 0.0f);
        CombatController.Instance.GrantReward();
      }
      else
      {
        // In every other state but Closing, the press skips the animation. It jumps straight to
        // Idle, so the remaining counting states and AddingStars never run.
        if (this.state.IsState(ResultScreen.States.Closing))
          return;
        this.state.SetState(ResultScreen.States.Idle, 0.0f);
        // Rows still collapsed from StartResultScreen are forced to full size.
        this.UpperBG.transform.localScale = Vector3.one;
        this.MiddleBG.transform.localScale = Vector3.one;
        this.TextDifficulty.transform.localScale = Vector3.one;
        this.TextDifficultyValue.transform.localScale = Vector3.one;
        this.TextTurnsCaption.transform.localScale = Vector3.one;
        this.TextTurns.transform.localScale = Vector3.one;
        this.TextTurnsValue.transform.localScale = Vector3.one;
        this.TextHealth.transform.localScale = Vector3.one;
        this.TextHealthPercent.transform.localScale = Vector3.one;
        this.TextHealthValue.transform.localScale = Vector3.one;
        this.TextBuffs.transform.localScale = Vector3.one;
        this.TextBuffsValue.transform.localScale = Vector3.one;
        this.TextOverkill.transform.localScale = Vector3.one;
        this.TextOverkillValue.transform.localScale = Vector3.one;
        this.TextOverkillPercent.transform.localScale = Vector3.one;
        this.TextTotal.transform.localScale = Vector3.one;
        this.TextTotalValue.transform.localScale = Vector3.one;
        this.TextRareLoot.transform.localScale = Vector3.one;
        this.TextRareLootValue.transform.localScale = Vector3.one;
        this.TextGoldBonus.transform.localScale = Vector3.one;
        this.TextGoldBonusValue.transform.localScale = Vector3.one;
        // Pending or running tweens are ended, including the delayed loot-row tweens, so none of
        // them rescales rows after the skip.
        ScaleTween.EndTween(this.mainBG.gameObject, false);
        ScaleTween.EndTween(this.UpperBG.gameObject, false);
        ScaleTween.EndTween(this.MiddleBG.gameObject, false);
        ScaleTween.EndTween(this.TextDifficulty.gameObject, false);
        ScaleTween.EndTween(this.TextDifficultyValue.gameObject, false);
        ScaleTween.EndTween(this.TextTurns.gameObject, false);
        ScaleTween.EndTween(this.TextTurnsCaption.gameObject, false);
        ScaleTween.EndTween(this.TextTurnsValue.gameObject, false);
        ScaleTween.EndTween(this.TextHealth.gameObject, false);
        ScaleTween.EndTween(this.TextHealthPercent.gameObject, false);
        ScaleTween.EndTween(this.TextHealthValue.gameObject, false);
        ScaleTween.EndTween(this.TextBuffs.gameObject, false);
        ScaleTween.EndTween(this.TextBuffsValue.gameObject, false);
        ScaleTween.EndTween(this.TextOverkill.gameObject, false);
        ScaleTween.EndTween(this.TextOverkillValue.gameObject, false);
        ScaleTween.EndTween(this.TextOverkillPercent.gameObject, false);
        ScaleTween.EndTween(this.TextTotal.gameObject, false);
        ScaleTween.EndTween(this.TextTotalValue.gameObject, false);
        ScaleTween.EndTween(this.TextRareLoot.gameObject, false);
        ScaleTween.EndTween(this.TextRareLootValue.gameObject, false);
        ScaleTween.EndTween(this.TextGoldBonus.gameObject, false);
        ScaleTween.EndTween(this.TextGoldBonusValue.gameObject, false);
        // Only the earned stars can carry a pulse tween from AddingStars, so only those are ended.
        for (int index = 0; index < GameController.Instance.Combat.CombatResult.StarsGained; ++index)
          ScaleTween.EndTween(this.Stars[index].gameObject, false);
        // Final totals are written directly instead of counted up.
        this.TextDifficultyValue.text = GameController.Instance.Combat.CombatResult.EnemyDifficulty.ToString();
        this.TextTurnsValue.text = GameController.Instance.Combat.CombatResult.TurnPoints.ToString();
        this.TextHealthValue.text = GameController.Instance.Combat.CombatResult.MonsterHealthiness.ToString();
        this.TextBuffsValue.text = GameController.Instance.Combat.CombatResult.BuffPoints.ToString();
        this.TextOverkillValue.text = GameController.Instance.Combat.CombatResult.ExecutionPoints.ToString();
        this.TextTotalValue.text = GameController.Instance.Combat.CombatResult.TotalPoints.ToString();
        // Marking every earned star as added lets Update colour all of them at once.
        this.starsAdded = GameController.Instance.Combat.CombatResult.StarsGained;
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm, 1f, 1f);
      }
    }
  }

  /// <summary>
  /// Must be called after CombatResult is filled in; every label and tween delay below depends on
  /// it. It activates the panel, restarts the state sequence and resets the star and time counters.
  /// </summary>
  public void StartResultScreen()
  {
    CombatResult combatResult = GameController.Instance.Combat.CombatResult;
    UIController.Instance.ShadeLayer.Show(this.gameObject);
    this.gameObject.SetActive(true);
    this.dTimeAccumulated = 0.0f;
    this.starsAdded = 0;
    this.state.SetState(ResultScreen.States.StartDelay, 0.0f);
    // Rows get zero height so the delayed tweens below can grow them open. mainBG is not set here,
    // but its tween starts from the same collapsed scale.
    Vector2 collapsedScale = new Vector2(1f, 0.0f);
    this.UpperBG.transform.localScale = (Vector3) collapsedScale;
    this.MiddleBG.transform.localScale = (Vector3) collapsedScale;
    this.TextDifficulty.transform.localScale = (Vector3) collapsedScale;
    this.TextDifficultyValue.transform.localScale = (Vector3) collapsedScale;
    this.TextTurnsCaption.transform.localScale = (Vector3) collapsedScale;
    this.TextTurns.transform.localScale = (Vector3) collapsedScale;
    this.TextTurnsValue.transform.localScale = (Vector3) collapsedScale;
    this.TextHealth.transform.localScale = (Vector3) collapsedScale;
    this.TextHealthPercent.transform.localScale = (Vector3) collapsedScale;
    this.TextHealthValue.transform.localScale = (Vector3) collapsedScale;
    this.TextBuffs.transform.localScale = (Vector3) collapsedScale;
    this.TextBuffsValue.transform.localScale = (Vector3) collapsedScale;
    this.TextOverkill.transform.localScale = (Vector3) collapsedScale;
    this.TextOverkillValue.transform.localScale = (Vector3) collapsedScale;
    this.TextOverkillPercent.transform.localScale = (Vector3) collapsedScale;
    this.TextTotal.transform.localScale = (Vector3) collapsedScale;
    this.TextTotalValue.transform.localScale = (Vector3) collapsedScale;
    this.TextRareLoot.transform.localScale = (Vector3) collapsedScale;
    this.TextRareLootValue.transform.localScale = (Vector3) collapsedScale;
    this.TextGoldBonus.transform.localScale = (Vector3) collapsedScale;
    this.TextGoldBonusValue.transform.localScale = (Vector3) collapsedScale;
    // Adds a fractional part to the turn count. With MonsterActed == 1 it is ".5" when there are
    // exactly two player monsters and ".33" otherwise; with MonsterActed == 2 it is ".66"; any
    // other value adds nothing. Example: 4 turns, MonsterActed 1, three monsters gives "4.33
    // turns".
    string turnFraction = string.Empty;
    if (combatResult.MonsterActed == 1)
    {
      turnFraction = GameController.Instance.Combat.PlayerMonsters.Count != 2 ? ".33" : ".5";
    }
    else
    {
      if (combatResult.MonsterActed == 2)
        turnFraction = ".66";
    }
    // Score values start at "0" and are counted up by the Increment state functions.
    this.TextDifficultyValue.text = "0";
    this.TextTurnsValue.text = "0";
    this.TextBuffsValue.text = "0";
    this.TextOverkillValue.text = "0";
    // The fraction is shown as a rounded percentage, e.g. 0.456 becomes "46%".
    this.TextOverkillPercent.text = Mathf.RoundToInt(combatResult.ExecutionPercent * 100f) + "%";
    this.TextTurns.text = GameDefines.FormatTextAsInfo(combatResult.TurnsPlayed.ToString() + turnFraction, false) + GameDefines.GetSpaceChar() + Utils.LOCA("turns", ELoca.UI);
    this.TextHealthValue.text = "0";
    this.TextHealthPercent.text = Mathf.RoundToInt(combatResult.MonsterHealthinessPercent * 100f) + "%";
    this.TextTotalValue.text = "0";
    // The gold bonus row is hidden in the InfinityArena, and the rare-loot row is reused there for
    // the enemy level increase.
    this.TextGoldBonus.gameObject.SetActive(CombatController.Instance.CurrentEncounter.EncounterType != EEncounterType.InfinityArena);
    this.TextGoldBonusValue.gameObject.SetActive(CombatController.Instance.CurrentEncounter.EncounterType != EEncounterType.InfinityArena);
    if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
    {
      this.TextRareLoot.text = Utils.LOCA("Enemy level increase:", ELoca.UI);
      this.TextRareLootValue.text = GameDefines.FormatTextAsInfo(combatResult.InfinityLevelIncrease.ToString(), true);
    }
    else if (CombatController.Instance.CurrentEncounter.IsChampion)
    {
      this.TextRareLoot.text = Utils.LOCA("Rare Loot Amount:", ELoca.UI);
      this.TextGoldBonus.text = Utils.LOCA("Common Loot Amount:", ELoca.UI);
      // Champion loot scales with stars. Rare amount = clamp(stars - 2, 0, 3). Common amount =
      // min(2, stars), except 4 at six stars. Example: 4 stars gives rare 2, common 2; 6 stars
      // gives rare 3, common 4; 1 star gives rare 0, common 1.
      this.TextRareLootValue.text = GameDefines.FormatTextAsInfo(Mathf.Clamp(combatResult.StarsGained - 2, 0, 3).ToString(), false);
      this.TextGoldBonusValue.text = combatResult.StarsGained != 6 ? Mathf.Min(2, combatResult.StarsGained).ToString() : 4.ToString();
    }
    else
    {
      this.TextRareLoot.text = Utils.LOCA("Rare Loot Chance:", ELoca.UI);
      this.TextGoldBonus.text = Utils.LOCA("Gold Bonus:", ELoca.UI);
      if (combatResult.StarsGained == 6)
        this.TextRareLootValue.text = GameDefines.FormatTextAsInfo(Mathf.RoundToInt(combatResult.RareLootChance * 100f) + "%", true);
      else
        this.TextRareLootValue.text = GameDefines.FormatTextAsInfo(Mathf.RoundToInt(combatResult.RareLootChance * 100f) + "%", true);
      // GoldBonus is a fraction shown rounded as a percentage, e.g. 0.25 gives "25%".
      this.TextGoldBonusValue.text = Mathf.RoundToInt(combatResult.GoldBonus * 100f) + "%";
    }
    for (int index = 0; index < this.Stars.Length; ++index)
      this.Stars[index].color = index != 5 ? new Color(0.25f, 0.25f, 0.25f) : new Color(0.25f, 0.25f, 0.25f, 0.0f);
    // Each grow-in lasts 0.1s, with start delays 0.1s apart. The background opens first, then
    // UpperBG and MiddleBG, then one row at a time, with the total row at 0.8s when the 0.8s
    // StartDelay ends and counting begins.
    ScaleTween.StartTween(this.mainBG.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.0f);
    ScaleTween.StartTween(this.UpperBG.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.1f);
    ScaleTween.StartTween(this.MiddleBG.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.2f);
    ScaleTween.StartTween(this.TextDifficulty.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.3f);
    ScaleTween.StartTween(this.TextDifficultyValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.3f);
    ScaleTween.StartTween(this.TextTurns.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
    ScaleTween.StartTween(this.TextTurnsCaption.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
    ScaleTween.StartTween(this.TextTurnsValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
    ScaleTween.StartTween(this.TextHealth.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
    ScaleTween.StartTween(this.TextHealthPercent.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
    ScaleTween.StartTween(this.TextHealthValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
    ScaleTween.StartTween(this.TextBuffs.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.6f);
    ScaleTween.StartTween(this.TextBuffsValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.6f);
    ScaleTween.StartTween(this.TextOverkill.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.7f);
    ScaleTween.StartTween(this.TextOverkillValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.7f);
    ScaleTween.StartTween(this.TextOverkillPercent.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.7f);
    ScaleTween.StartTween(this.TextTotal.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.8f);
    ScaleTween.StartTween(this.TextTotalValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.8f);
    // Loot rows wait until after the stars. With the 2.5s of counting states, star i is revealed
    // about 2.6 + 0.2·i seconds in. The rare-loot row appears at 2.8 + 0.2·stars and the gold row
    // 0.2s later. Example with 3 stars: last star at about 3.0s, rare row at 3.4s, gold row at
    // 3.6s.
    ScaleTween.StartTween(this.TextRareLoot.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, (float) (2.79999995231628 + (double) combatResult.StarsGained * 0.200000002980232));
    ScaleTween.StartTween(this.TextRareLootValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, (float) (2.79999995231628 + (double) combatResult.StarsGained * 0.200000002980232));
    ScaleTween.StartTween(this.TextGoldBonus.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, (float) (3.0 + (double) combatResult.StarsGained * 0.200000002980232));
    ScaleTween.StartTween(this.TextGoldBonusValue.gameObject, new Vector2(1f, 0.0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, (float) (3.0 + (double) combatResult.StarsGained * 0.200000002980232));
  }

  private void IncrementDifficulty()
  {
    // Called while IncrementDifficulty is active. It shows EnemyDifficulty scaled by the fraction
    // of the state's time that has passed, truncated. Example: 200 at 50% shows "100". The point
    // sound is played on every call.
    this.TextDifficultyValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.EnemyDifficulty * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementTurns()
  {
    // Same count-up as IncrementDifficulty, applied to TurnPoints.
    this.TextTurnsValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.TurnPoints * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementHealth()
  {
    // Same count-up, applied to MonsterHealthiness.
    this.TextHealthValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.MonsterHealthiness * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementBuffs()
  {
    // Same count-up, applied to BuffPoints.
    this.TextBuffsValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.BuffPoints * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementOverkill()
  {
    // Same count-up, applied to ExecutionPoints.
    this.TextOverkillValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.ExecutionPoints * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementTotal()
  {
    // Same count-up, applied to TotalPoints over the longer 0.45s duration.
    this.TextTotalValue.text = ((int) ((double) GameController.Instance.Combat.CombatResult.TotalPoints * (double) this.state.GetTimePassedInPercent())).ToString();
    SFXController.Instance.PlaySFX(this.SFXAddPoints, 0.75f, 1f);
  }

  private void IncrementTotalFinished()
  {
    // AddingStars lasts 0.2s per star plus 0.5s. Example: 3 stars give 1.1s, leaving time after
    // the last reveal at 0.5s for its 0.3s pulse.
    this.state.SetState(ResultScreen.States.AddingStars, (float) ((double) GameController.Instance.Combat.CombatResult.StarsGained * 0.200000002980232 + 0.5));
  }

  private void AddingStars()
  {
    // At most one star is revealed per call, once the state time passes 0.1 + 0.2·starsAdded
    // seconds. So star 0 appears after 0.1s, star 1 after 0.3s, star 2 after 0.5s. Nothing happens
    // after the last earned star, or when none were earned.
    if (this.starsAdded >= GameController.Instance.Combat.CombatResult.StarsGained || (double) this.state.GetTimePassed() <= (double) this.starsAdded * 0.200000002980232 + 0.100000001490116)
      return;
    SFXController.Instance.PlaySFX(this.SFXAddStar, 0.7f, 1f);
    // Each reveal pulses the star to twice its size once over 0.3s.
    ScaleTween.StartTween(this.Stars[this.starsAdded].gameObject, Vector2.one, Vector2.one * 2f, 0.3f, ScaleTween.Type.PulseOnce, 0.0f);
    ++this.starsAdded;
  }

  private void ClosingStateTimeout()
  {
    // Deactivates first, then marks the panel Hidden, and only then notifies the combat controller
    // that the screen has closed.
    this.gameObject.SetActive(false);
    this.state.SetState(ResultScreen.States.Hidden, 0.0f);
    GameController.Instance.Combat.ResultScreenClosed();
  }

  /// <summary>
  /// Declaration order matches the reveal sequence set up in Awake.
  /// </summary>
  private enum States
  {
    Hidden,
    StartDelay,
    IncrementDifficulty,
    IncrementTurns,
    IncrementHealth,
    IncrementBuffs,
    IncrementOverkill,
    IncrementTotal,
    AddingStars,
    Idle,
    Reward,
    Closing,
  }
}
