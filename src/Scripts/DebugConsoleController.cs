/*
 * Interacting fills the current combat result with fixed sample numbers and opens the combat
 * result screen, so that screen can be shown without playing a fight.
 */
using UnityEngine;

internal class TempTestScript : Interactable
{
	public override void Interact()
	{
		CombatResult testResult = GameController.Instance.Combat.CombatResult;

		testResult.EnemyDifficulty = 3500;
		testResult.TurnsPlayed = 4;
		testResult.TurnPoints = 4200;
		testResult.MonsterActed = 1;
		testResult.MonsterHealthiness = 951;
		testResult.MonsterHealthinessPercent = 0.87f;
		testResult.TotalPoints = 8651;
		testResult.StarsGained = 4;
		testResult.ExecutionDamage = 1.05f;
		testResult.ExecutionPoints = 2100;

		UIController.Instance.CombatUI.ResultScreen.StartResultScreen();
	}
}
