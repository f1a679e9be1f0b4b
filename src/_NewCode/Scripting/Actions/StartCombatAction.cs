/*
 * Starts the referenced monster encounter. Once it reports its result, the script continues out of
 * slot 0 on a loss or slot 1 on a win.
 */
using UnityEngine;

public class StartCombatAction : ScriptAction
{
    public GameObject MonsterEncounter;

	protected bool wonCombat = false;


	public override void StartNode(ScriptImpulse impulse)
	{
		var npc = ScriptOwner.GetComponent<NPC>();

		MonsterEncounter me = this.MonsterEncounter.GetComponent<MonsterEncounter>();

		me.OnEncounterCompleted += OnEncounterCompleted;

		me.StartCombat();
	}

	public override int ConnectionSlots
	{
		get
		{
			return 2;
		}
	}

	public override Color GetConnectionColor(int connectionSlot)
	{
		if (connectionSlot == 0)
		{
			// Connection colors: orange for the loss slot, green for the win slot.
			return new Color(1,0.3f,0);
		}
		else
		{
			return new Color(0,1,0.5f);
		}
	}

	protected void OnEncounterCompleted(bool wonCombat)
	{
		this.wonCombat = wonCombat;

		// Started just before Finish so that EndCinematic in FinishNode has a matching start.
		StartCinematic();

		Finish();
	}

	public override int GetImpulseConnectionIndex()
	{
		if (!wonCombat)
		{
			return 0;
		}
		else
		{
			return 1;
		}
	}
		
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
