/*
 * Starts an impulse on touch, but only while the game is in the exploring state.
 */
using System;

[Serializable]
public class TouchTrigger : ScriptTrigger {
	
	public override void Touch()
	{
		if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring))
		{
			Trigger();
		}
	}
}
