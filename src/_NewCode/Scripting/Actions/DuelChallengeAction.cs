using System;
using UnityEngine;

[Serializable]
public class DuelChallengeAction : ScriptAction
{
	// NOTE: this is very specific to the duel NPC!

	public override void StartNode(ScriptImpulse impulse)
	{
		// The impulse's owner must have a DuelChallengeNPC. The node finishes at once and does not
		// wait for the duel.
		impulse.ScriptOwner.GetComponent<DuelChallengeNPC>().Open();
		Finish();
	}
}
