/*
 * An NPC that offers a list of duel challenges. Open hands them to the challenge UI, and
 * ChallengeSelected remembers the index and starts that encounter. OnEncounterCompleted picks
 * dialogue from the outcome and from whether the challenge was already rewarded. Lines chain
 * through DialogueFinished, which shows at most one queued line; after a win, it grants the reward
 * once by setting the challenge's progress bool. currentChallengeIndex and wonCombat carry state
 * between these callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuelChallengeNPC : Interactable
{
	[System.Serializable]
	public struct Challenge
	{
		public string Title;
		public string VariableName;
		public GameObject Encounter;
		public GameObject Reward;
		public int Quantity;
	}

	public List<Challenge> Challenges;

	protected string queuedDialogue = string.Empty;
	protected int currentChallengeIndex;
	protected bool wonCombat;

	public void Open()
	{
		UIController.Instance.DuelChallenge.Open(this, Challenges);
	}

	public void ChallengeSelected(int index)
	{
		currentChallengeIndex = index;
		Challenges[index].Encounter.GetComponent<MonsterEncounter>().StartCombat(false);
	}

	public void OnEncounterCompleted(bool wonCombat)
	{
		this.wonCombat = wonCombat;

		if (wonCombat)
		{
			// Beating the last challenge gets its own lines; the reward is still handled
			// afterwards in DialogueFinished.
			if (currentChallengeIndex == Challenges.Count - 1)
			{
				ShowDialogue(Utils.LOCA("I used my strongest Monsters and I tried my very best - but still you beat me.", ELoca.Dialogue));
				queuedDialogue = Utils.LOCA("Looks like there's nothing else I can teach you, then. Congratulations.", ELoca.Dialogue);
			}
			else
			{
				ShowDialogue(Utils.LOCA("You defeated my Monster team! I can see that you did a good job raising your Monsters. ", ELoca.Dialogue));
				// A set bool means this challenge was already rewarded, so the follow-up line
				// leaves out the reward.
				if (ProgressManager.Instance.GetBool(Challenges[currentChallengeIndex].VariableName))
				{
					queuedDialogue = Utils.LOCA("But I also have other Teams prepared if you're ready for another challenge.", ELoca.Dialogue);
				}
				else
				{
					queuedDialogue = Utils.LOCA("But I also have other Teams prepared if you're ready for another challenge. For now, take your reward - you've earned it.", ELoca.Dialogue);
				}
			}
		}
		else
		{
			ShowDialogue(Utils.LOCA("Looks like you still have more to learn. You can always return to challenge me again when you feel ready for it.", ELoca.Dialogue));
		}
	}

	private void ShowDialogue(string text)
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), text, string.Empty, DialogueFinished);
	}

	void DialogueFinished()
	{
		// The queued line is cleared once shown, so finishing it falls through to the reward
		// branch.
		if (queuedDialogue != string.Empty)
		{
			ShowDialogue(queuedDialogue);
			queuedDialogue = string.Empty;
		}
		else
		{
			if (wonCombat)
			{
				// The progress bool makes each reward one-time; repeat wins give only dialogue.
				if (!ProgressManager.Instance.GetBool(Challenges[currentChallengeIndex].VariableName))
				{
					ProgressManager.Instance.SetBool(Challenges[currentChallengeIndex].VariableName, true);

					BaseItem item = Challenges[currentChallengeIndex].Reward.GetComponent<BaseItem>();
					int quantity = Challenges[currentChallengeIndex].Quantity;
					UIController.Instance.PopupController.ShowReceiveItem(item, quantity);
					PlayerController.Instance.Inventory.AddItem(item, quantity);
				}
			}
		}
	}
}
