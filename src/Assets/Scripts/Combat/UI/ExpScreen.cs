using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The post-combat screen for updating the monster's experience.
/// </summary>
public class ExpScreen : MonoBehaviour
{
	/// <summary>
	/// The monster exp display.
	/// </summary>
	public List<ExpSummary> ExpSummaries;
	
	/// <summary>
	/// The header text
	/// </summary>
	public tk2dTextMesh HeaderText;
	
	/// <summary>
	/// The opening animation.
	/// </summary>
	public UIOpeningAnim OpeningAnim;
	
	/// <summary>
	/// The sound for adding exp.
	/// </summary>
	public AudioClip SFXAddExp;

	/// <summary>
	/// The opening/closing state machine
	/// </summary>
	private StateMachine<States> state;

	/// <summary>
	/// The combat's experience reword
	/// </summary>
	private int expReward;

	/// <summary>
	/// The already granted experience.
	/// </summary>
	private int expAlreadyGranted = 0;

	/// <summary>
	/// Inits the state machine
	/// </summary>
	private void Awake()
	{
		// OpeningAnim runs 0.75 seconds, then AddExp runs 1.5 seconds calling AddExp each update,
		// then Idle. Closing runs 0.2 seconds and then hides the screen.
		this.state = new StateMachine<States>();
		this.state.GetState(States.OpeningAnim).StateDefaultDuration = 0.75f;
		this.state.GetState(States.OpeningAnim).FollowUpState = States.AddExp;
		this.state.GetState(States.AddExp).StateDefaultDuration = 1.5f;
		this.state.GetState(States.AddExp).UpdateFunction = this.AddExp;
		this.state.GetState(States.AddExp).FollowUpState = States.Idle;
		this.state.GetState(States.Closing).StateDefaultDuration = 0.2f;
		this.state.GetState(States.Closing).TimeoutFunction = this.ClosingStateTimeout;
	}


	/// <summary>
	/// Opening sets this GUI item to deactivated.
	/// </summary>
	private void Start()
	{
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Handle input and state machine update.
	/// </summary>
	private void Update()
	{
		this.state.Update();
		
		// Handle dsiplay of screen, to an input of the player
		if (GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.Combat) && 
		    CombatController.Instance.State.IsState(CombatController.CombatStates.ExpScreen) &&
		    InputController.Instance.GetContinueDown()) {
			
			// On continue, Idle closes the screen. Opening or adding jumps to Idle and grants the
			// rest at once. Presses during Closing are ignored.
			if (this.state.IsState(States.Idle)) {
				this.Close();
			} else if (!this.state.IsState(States.Closing)) {
				this.state.SetState(States.Idle);
				// The state is set first so AddExp takes the non-AddExp branch and grants the full
				// remainder.
				this.AddExp();
			}
		}
	}
	
	/// <summary>
	/// Close exp screen updater.
	/// </summary>
	private void Close()
	{
		this.state.SetState(States.Closing);
		UIController.Instance.ShadeLayer.Hide(this.gameObject);
		GameController.Instance.Combat.ExpScreenClosed();
		this.OpeningAnim.Close(false);

		// Hide monster summaries
		foreach (ExpSummary expSummary in this.ExpSummaries)
		{
			expSummary.Close();
		}
	}

	/// <summary>
	/// Gradually adds exp in the timeframe of the state machine animation.
	/// </summary>
	private void AddExp()
	{
		int exp = 0;
		bool showSound = false;
		
		// Determine exp to add
		if (this.state.IsState(States.AddExp)) {
			// Cumulative target minus what was already granted. With reward 200 at 40% elapsed and
			// 60 granted, this adds 20.
			exp = (int)(this.state.GetTimePassedInPercent() * this.expReward) - this.expAlreadyGranted;
		} else {
			exp = this.expReward - this.expAlreadyGranted;
		}
		
		// Add exp for every summary
		for (int i = 0; i < this.ExpSummaries.Count; i++) {
			if (this.ExpSummaries[i].AddExp(exp)) {
				this.ExpSummaries[i].UpdateExpValues();
				showSound = true;
			}
		}
		
		// At most one sound per call, and only if any summary took exp.
		if (showSound) {
			SFXController.Instance.PlaySFX(this.SFXAddExp, 0.75f);
		}
		
		// Tracking the granted amount keeps the total from exceeding expReward across calls.
		this.expAlreadyGranted += exp;
	}
	
	/// <summary>
	/// Start the exp screen. Updates monsters' experience and data.
	/// </summary>
	public void StartExpScreen()
	{
		this.gameObject.SetActive(true);
		UIController.Instance.ShadeLayer.Show(this.gameObject);
		this.state.SetState(States.OpeningAnim);
		this.OpeningAnim.Open(true);
		
		// Calculate exp reward
		this.expReward = 0;
		// Reset per combat so a previous screen's progress does not carry over.
		this.expAlreadyGranted = 0;
		
		foreach (Monster monster in GameController.Instance.Combat.Enemies) {
			this.expReward += monster.GetExpReward();
		}
		
		// Both living and dead enemies count toward the reward.
		foreach (Monster monster in GameController.Instance.Combat.DeadEnemies) {
			this.expReward += monster.GetExpReward();
		}
		
		// Add a monster to the monster summary for every monster combat-fighting
		for (int i = 0; i < this.ExpSummaries.Count; i++) {
			this.ExpSummaries[i].SetMonster(PlayerController.Instance.Monsters.GetActiveMonster(i));
		}
		
		// Add exp to the monster army
		ProgressManager.Instance.AddExpMonsterArmy(this.expReward);
		
		this.HeaderText.text = Utils.LOCA("Exp reward") + ": " + this.expReward;
	}

	/// <summary>
	/// Timeout state function for closing the GUI element.
	/// </summary>
	private void ClosingStateTimeout()
	{
		// Deactivated only after the closing animation's 0.2 seconds.
		this.gameObject.SetActive(false);
		this.state.SetState(States.Hidden);
	}

	/// <summary>
	/// All states of the exp screen.
	/// </summary>
	private enum States
	{
		Hidden,
		OpeningAnim,
		AddExp,
		Idle,
		Closing
	}
} // end of ExpScreen
