/*
 * Chooses which enemy monster acts next and with which action. StartMonsterAction rates every
 * living monster that has not finished its turn. IterateActions then tries every order of these
 * monsters, and CheckScore sums each order's slot ratings to keep the leading monster of the best
 * order. After a 0.3 s timer, StartSelectedAction uses the slot that matches the pool size and
 * starts the action.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeeperMonsterAIManager : AbstractMonsterAIManager {
	
	public struct ActionPoolEntry {
		public Monster Monster;
		public BaseAction PickedAction;
		public int HitsCount;
		public float DamageScore;
	}
	
	/// <summary>
	/// Shared by the recursion: TempOrder holds the order built so far, and MonsterPool holds the
	/// monsters still unplaced.
	/// </summary>
	List<KeeperMonsterAI> MonsterPool = new List<KeeperMonsterAI>();
	List<KeeperMonsterAI> TempOrder = new List<KeeperMonsterAI>();
	
	float bestScore = 0;
	public KeeperMonsterAI NextActingMonster { get; protected set; }
	
	public override bool StartMonsterAction() {
		MonsterPool.Clear();
		foreach (Monster m in CombatController.Instance.Enemies) {
			if (!m.IsDead() && !m.FinishedTurn) {
				m.KeeperAI.RateActions();
				MonsterPool.Add(m.KeeperAI);
			}
		}
		if (MonsterPool.Count > 0) {
			// Slot ratings never drop below 0, so starting at -1 makes sure some monster is
			// chosen.
			bestScore = -1;
			IterateActions();
			CombatController.Instance.SelectMonster(NextActingMonster.Monster);
			Timer.StartTimer(gameObject, 0.3f, StartSelectedAction);
			return true;
		}
		return false;
	}
	
	protected void StartSelectedAction() {
		KeeperMonsterAI.RatedAction action;
		// Three monsters use the first slot, two use the middle slot (or the better of first and
		// middle when an enemy is dead), and any other count uses the last slot, matching
		// CheckScore.
		if (MonsterPool.Count == 3) {
			action = NextActingMonster.BestFirstAction;
		} else if (MonsterPool.Count == 2) {
			if (CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.Enemies) >= 0) {
				action = NextActingMonster.BestFirstAction.Rating > NextActingMonster.BestMiddleAction.Rating ? NextActingMonster.BestFirstAction : NextActingMonster.BestMiddleAction;
			} else {
				action = NextActingMonster.BestMiddleAction;
			}
		} else {
			action = NextActingMonster.BestLastAction;
		}
		ITargetable target = null;
		ITargetable lastTarget = null;
		// Group targets map to the player's side or the enemy side. Single-ally and dead-ally
		// actions target directly, and any other type goes through TryToTarget while the chosen
		// monster is kept as lastTarget.
		switch (action.action.TargetType) {
		case ETargetType.AllEnemies:
			target = GameController.Instance.Combat.TargetPlayerMonsters;
			break;
		case ETargetType.AllAllies:
			target = GameController.Instance.Combat.TargetEnemies;
			break;
		case ETargetType.SingleAlly:
		case ETargetType.DeadAlly:
			target = action.Target;
			break;
		default:
			lastTarget = action.Target;
			target = action.Target.TryToTarget(NextActingMonster.Monster);
			break;
		}
		NextActingMonster.Monster.StartAction(action.action, target, lastTarget);
	}
	
	public override void StartTurn() {
		
	}
	
	/// <summary>
	/// Removes each monster, recurses, and then puts it back at the same index, so the pool ends in
	/// its original order. Three monsters give 6 orders and 6 CheckScore calls.
	/// </summary>
	private void IterateActions() {
		for (int i = 0; i < MonsterPool.Count; i++) {
			TempOrder.Add(MonsterPool[i]);
			MonsterPool.RemoveAt(i);
			if (MonsterPool.Count > 0) {
				IterateActions();
			} else {
				//with n actions, check accumulative scores
				CheckScore();
			}
			MonsterPool.Insert(i, TempOrder[TempOrder.Count - 1]);
			TempOrder.RemoveAt(TempOrder.Count - 1);
		}
	}
	
	private void CheckScore() {
		float score = 0;
		if (TempOrder.Count == 3) {
			// For example, A first 3 + B middle 4 + C last 5 = 12.
			score = TempOrder[0].BestFirstAction.Rating + TempOrder[1].BestMiddleAction.Rating + TempOrder[2].BestLastAction.Rating;
		} else if (TempOrder.Count == 2) {
			if (CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.Enemies) >= 0) {
				score = Mathf.Max(TempOrder[0].BestFirstAction.Rating, TempOrder[0].BestMiddleAction.Rating) + TempOrder[1].BestLastAction.Rating;
			} else {
				score = TempOrder[0].BestMiddleAction.Rating + TempOrder[1].BestLastAction.Rating;
			}
		} else {
			score = TempOrder[0].BestLastAction.Rating;
		}
		if (score > bestScore) {
			bestScore = score;
			// Only the leading monster is stored, and StartMonsterAction rebuilds and re-rates the
			// pool on every call.
			NextActingMonster = TempOrder[0];
		}
	}
	
	void Start() {
	}
	
	void Update() {
	}
}
