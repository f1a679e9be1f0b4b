/*
 * Finishes once Duration seconds of game time have passed since it started. When Cinematic is set,
 * it holds cinematic state from start until FinishNode runs.
 */
using UnityEngine;

public class WaitAction : ScriptAction {
	
	public float Duration = 1;
	
	public bool Cinematic = true;
	
	protected float startTime;
	
	public override void StartNode(ScriptImpulse impulse) {
		
		startTime = Time.time;
		if (Cinematic)
		{
			StartCinematic();
		}
	}
	
	public override void Update()
	{
		if (Time.time >= startTime + Duration)
		{
			Finish();
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse) {
		
		if (Cinematic)
		{
			EndCinematic();
		}
	}
}
