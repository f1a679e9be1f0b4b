/*
 * Turns a target right or left. The direction goes to the player, player follower or NPC follower
 * component, checked in that order; without any of them the transform's scale is changed.
 */
using UnityEngine;

public class SetDirectionAction : ScriptAction
{
	public enum EHorizontalDirection
	{
		Right,
		Left,
	}

	public GameObject Target;
	public EHorizontalDirection Direction;


	protected float distanceTravelled = 0;

	public override void StartNode(ScriptImpulse impulse)
	{
		var t = GetTarget(Target);

		float dir = Direction == EHorizontalDirection.Right ? 1 : -1;

		PlayerController pc = t.GetComponent<PlayerController>();

		PlayerFollower pf = t.GetComponent<PlayerFollower>();

		NPCFollower nf = t.GetComponent<NPCFollower>();

		if (pc!=null)
		{
			pc.SetDirection((int)dir);
		}
		else if (pf!=null)
		{
			pf.SetDirection((int)dir);
		}
		else if (nf!=null)
		{
			nf.SetDirection((int)dir);
		}
		else
		{
			// Plain objects get their scale changed through Utils.VectorChangeX with the
			// direction. An NPC's follower instance, if it has one, is turned the same way.
			t.transform.localScale = Utils.VectorChangeX(t.transform.localScale, dir);

			NPC npc = t.GetComponent<NPC>();

			if (npc != null && npc.FollowerInstance != null)
			{
				npc.FollowerInstance.SetDirection((int)dir);
			}
		}
		
		Finish();
	}
}
