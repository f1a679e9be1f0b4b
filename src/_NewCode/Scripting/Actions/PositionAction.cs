/*
 * Sets the target's world position to Position as an absolute value, not an offset, and finishes.
 */
using UnityEngine;

public class PositionAction : ScriptAction
{
    public GameObject Target;
    public Vector3 Position;

    protected float distanceTravelled = 0;

	public override void StartNode(ScriptImpulse impulse)
	{
		GetTarget(Target).transform.position = Position;

		Finish();
	}
}
