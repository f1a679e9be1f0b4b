/*
 * Opens the name menu prefilled with the familiar's localized predefined name, under a cinematic.
 * On confirm, the name is stored on the familiar and as the follower NPC's name override.
 */
using UnityEngine;

public class NameFamiliarAction : ScriptAction
{
	public override void StartNode(ScriptImpulse impulse)
	{
		StartCinematic();

		UIController.Instance.NameMenu.Open("Name your familiar", Utils.LocalizeString(PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().PredefinedName), ConfirmName);
	}

	protected void ConfirmName(string name)
	{
		PlayerController.Instance.Monsters.Familiar.Name = name;
		PlayerController.Instance.Follower.GetComponent<NPC>().NameOverride = name;

		Finish();
	}

	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
