/*
 * Counts hits in a combat round. Each TriggerHit raises HitCounter, which adds 5% damage per hit,
 * and the per-attack LastAttackHitCounter. During early player turns it also feeds ComboCounter in
 * the combat result. ActionFinished shows the last attack's hits and then clears that count.
 */
using UnityEngine;

public class ComboMeter : MonoBehaviour
{
	public int HitCounter { get; private set; }

	public int LastAttackHitCounter { get; private set; }

	public ComboMessage.ComboType ComboType { get; set; }

	public float GetDamageMultiplicator()
	{
		// 4 hits give 1 + 4 * 0.05 = 1.2.
		return 1f + (float)HitCounter * 0.05f;
	}

	public void StartCombatRound(bool switchView)
	{
		HitCounter = 0;
		LastAttackHitCounter = 0;
		if (switchView)
		{
			if (UIController.Instance.CombatUI.ComboView.IsVisible)
			{
				UIController.Instance.CombatUI.ComboView.Hide(true);
			}
			else
			{
				UIController.Instance.CombatUI.ComboView.Show();
			}
		}
	}

	public void TriggerHit()
	{
		// Only a player monster's hit, with allies still to act and TurnCount below 5, adds to
		// ComboCounter; while TurnCount is below 2 it adds twice.
		if (CombatController.Instance.CurrentMonster.BelongsToPlayer)
		{
			if (CombatController.Instance.GetMonsterCountStillToAct() > 0)
			{
				if (CombatController.Instance.TurnCount < 5)
				{
					CombatController.Instance.CombatResult.ComboCounter++;
					if (CombatController.Instance.TurnCount < 2)
					{
						CombatController.Instance.CombatResult.ComboCounter++;
					}
				}
			}
		}
		HitCounter++;
		LastAttackHitCounter++;
		AchievementsManager.Instance.OnComboIncreased(HitCounter);
	}

	public void ActionFinished()
	{
		int monstersLeftToAct = 0;
		// Enemy actions are handled only in keeper battles; elsewhere the per-attack count is left
		// as it is.
		if (!CombatController.Instance.IsPlayerTurn && !CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			return;
		}
		if (CombatController.Instance.IsPlayerTurn)
		{
			foreach (Monster playerMonster in CombatController.Instance.PlayerMonsters)
			{
				if (!playerMonster.IsDead() && !playerMonster.FinishedTurn)
				{
					monstersLeftToAct++;
				}
			}
		}
		else
		{
			foreach (Monster enemy in CombatController.Instance.Enemies)
			{
				if (!enemy.IsDead() && !enemy.FinishedTurn)
				{
					monstersLeftToAct++;
				}
			}
		}
		// The message appears only while a living monster on the acting side has yet to act.
		if (monstersLeftToAct > 0)
		{
			CombatUIController.Instance.ComboMessage.ShowMessage(LastAttackHitCounter, ComboType);
		}
		LastAttackHitCounter = 0;
		Timer.StartTimer(base.gameObject, 0.5f, new Timer.TimeoutFunction(CombatUIController.Instance.ComboView.UpdateHits), false);
	}
}
