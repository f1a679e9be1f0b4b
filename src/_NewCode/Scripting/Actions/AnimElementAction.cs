/*
 * Script node that plays an animation element at the target's position plus Offset. It keeps a
 * cinematic running until that element is gone.
 */
using UnityEngine;

public class AnimElementAction : ScriptAction
{
	public GameObject Anim;
	public GameObject Target;
	public Vector3 Offset;
	public bool Flip;

	protected AnimElement instance;

	public override void StartNode(ScriptImpulse impulse)
	{
		var target = GetTarget(Target);

		// The element is mirrored when the target faces left (scale x of -1) or Flip is set, but
		// not both. A left-facing target with Flip plays unmirrored.
		instance = AnimElement.PlayAnimElement(Anim, target.transform.position + Offset, (target.transform.localScale.x == -1) ^ Flip);
		StartCinematic();
	}

	public override void Update()
	{
		// Polled every frame: the node finishes once the spawned element compares equal to null.
		if (instance == null)
		{
			instance = null;
			Finish();
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
