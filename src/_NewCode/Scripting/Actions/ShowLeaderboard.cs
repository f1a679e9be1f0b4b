/*
 * Opens the leaderboard for the current season, or a season picker that lists earlier seasons plus
 * a Back entry. The node finishes right away, without waiting for the pick.
 */
using UnityEngine;

public class ShowLeaderboardAction : ScriptAction
{
	public bool CurrentSeason;

	public override void StartNode(ScriptImpulse impulse)
	{
		if (CurrentSeason)
		{
			UIController.Instance.Leaderboard.Open(GameController.CurrentSeason, null);
		}
		else
		{
			// One label per past season plus Back: with CurrentSeason 3, the list is Season 1,
			// Season 2 and Back at index 2.
			string[] labels = new string[GameController.CurrentSeason];
			for (int i = 0; i < GameController.CurrentSeason - 1; i++)
			{
				labels[i] = (Utils.LOCA("Season", ELoca.UI) + (i + 1));
			}

			labels[labels.Length - 1] = Utils.LOCA("Back", ELoca.UI);

			MultiChoicePopup.Instance.Open(true, ConfirmSeasonChoice, Utils.LOCA("Choose Season", ELoca.UI), ProgressManager.Instance.GetInt("ShowSeasonOptionsIndex"), labels);
		}

		Finish();
	}

	private void ConfirmSeasonChoice(int index)
	{
		// A valid pick opens that season (index 0 is season 1) and remembers the index. Back or
		// cancel sets a progress flag and resets the remembered index.
		if (index >= 0 && index < GameController.CurrentSeason -1)
		{
			UIController.Instance.Leaderboard.Open(index + 1, null);
			ProgressManager.Instance.SetInt("ShowSeasonOptionsIndex", index);
		}
		else
		{
			ProgressManager.Instance.SetBool("ShowLeaderboardOptions", true);
			ProgressManager.Instance.SetInt("ShowSeasonOptionsIndex", 0);
		}
	}
}
