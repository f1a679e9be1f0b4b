/*
 * Wraps a StateMachine keyed by GameStates and adds game queries on top of it. Cinematics are
 * counted by source objects: the first source switches to Cinematic and stores the prior state in
 * lastState, and removing the last source restores it. stateChanged is set by the machine's change
 * callback and cleared at the start of each Update, so IsInputAllowed refuses input for the rest
 * of the frame in which a state changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateManager : MonoBehaviour {
	public enum GameStates {
		MainMenu,
		Exploring,
		Combat,
		IngameMenu,
		PreparingChangeScene,
		ChangingScene,
		Cinematic,
		NavigateCamera,
	}

	public static GameStateManager Instance { get { return GameController.Instance.GameState; } }
	public StateMachine<GameStates> State { get; private set; }

	public bool UpdateCameraInCinematic { get; private set; }

	protected GameStates lastState;
	protected bool stateChanged;
	protected List<object> cinematicSources;

	void Awake() {
		State = new StateMachine<GameStates>();
		State.OnStateChanged = OnStateChanged;

		cinematicSources = new List<object>();

		// PreparingChangeScene gets a 0.2 default duration, with OnPreparingChangeSceneFinished as
		// its timeout; that callback calls ChangeScene and the follower's LeaveMap.
		State.GetState(GameStates.PreparingChangeScene).StateDefaultDuration = 0.2f;
		State.GetState(GameStates.PreparingChangeScene).TimeoutFunction = OnPreparingChangeSceneFinished;
	}

	public bool IsCombat() {
		return State.IsState(GameStates.Combat) || ( State.IsState(GameStates.Cinematic) && lastState == GameStates.Combat );
	}

	public bool IsExploring() {
		return State.IsState(GameStates.Exploring);
	}

	public void ClearCinematicSources() {
		cinematicSources.Clear();
	}

	public void SetState(GameStates state, float duration = 0f) {
		State.SetState(state, duration);
	}

	public bool IsInputAllowed(GameStates state) {
		return State.IsState(state) && !stateChanged;
	}

	public void StartCinematic(object source, bool updateCamera = false) {
		UpdateCameraInCinematic = updateCamera;
		// Duplicate sources are ignored, and only the first source switches state, so lastState
		// keeps the state from before the cinematic.
		if(!cinematicSources.Contains(source)) {
			cinematicSources.Add(source);
			if(State.CurrentState.ID != GameStates.Cinematic) {
				lastState = State.CurrentState.ID;
				SetState(GameStates.Cinematic);
			}
		}
	}

	public void EndCinematic(object source) {
		UpdateCameraInCinematic = false;
		cinematicSources.Remove(source);
		if(cinematicSources.Count == 0 && State.IsState(GameStates.Cinematic)) {
			SetState(lastState);
		}
	}

	public bool IsCombatPopupOpen() {
		return State.IsState(GameStates.Cinematic) && lastState == GameStates.Combat;
	}

	protected void OnStateChanged(GameStates prevState, GameStates newState) {
		stateChanged = true;
	}

	void Update() {
		stateChanged = false;
		State.Update();
	}

	void OnPreparingChangeSceneFinished() {
		GameController.Instance.ChangeScene();
		PlayerController.Instance.Follower.LeaveMap();
	}
}
