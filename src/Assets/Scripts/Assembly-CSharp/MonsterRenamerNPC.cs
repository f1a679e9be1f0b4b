/*
 * Runs an NPC renaming service as a chain of callbacks. Two dialogue pages lead to a yes/no popup,
 * and then to the monster selector opened in rename mode with this object. SelectMonster stores
 * the chosen monster and opens the name menu. A cinematic starts there and ends again whether the
 * new name is confirmed or cancelled.
 */
using UnityEngine;

public class MonsterRenamerNPC : Interactable
{
	/// <summary>
	/// The monster chosen in SelectMonster; ConfirmName renames this one.
	/// </summary>
	protected Monster monster;

	/// <summary>
	/// Returning true keeps this interaction from being handled further.
	/// </summary>
	public override bool ConsumesInteraction()
	{
		return true;
	}

	public override void Interact()
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), Utils.LOCA("An individual Monster's name is important for a successful bond between Keeper and Monster."), string.Empty, ConfirmedFirstDialogue);
	}

	private void ConfirmedFirstDialogue()
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), Utils.LOCA("If you like, I can change one of your Monsters' nicknames. It will still obey when you call it by its new name."), string.Empty, ConfirmSecondDialogue);
	}

	private void ConfirmSecondDialogue()
	{
		PopupController.Instance.ShowRequest(Utils.LOCA("Renaming"), Utils.LOCA("Rename a monster?"), ChooseMonster);
	}

	private void ChooseMonster()
	{
		IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectRenameTarget, base.gameObject);
	}

	public void SelectMonster(Monster monster)
	{
		this.monster = monster;
		// Every path out of the name menu calls EndCinematic, which keeps this StartCinematic
		// balanced.
		GameStateManager.Instance.StartCinematic(this);
		UIController.Instance.NameMenu.Open(Utils.LOCA("Rename Monster"), monster.GetName(), ConfirmName, OnNameCancelled);
	}

	private void ConfirmName(string name)
	{
		GameStateManager.Instance.EndCinematic(this);
		monster.NameMonster(name);
	}

	private void OnNameCancelled()
	{
		GameStateManager.Instance.EndCinematic(this);
	}
}
