/*
 * Passive skill that, at each upkeep, gives Charge to every living ally that carries more than a
 * threshold number of buffs.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffCelebration : PassiveSkill {

	public int BuffTreshold = 10;
	public int ChargeStacks = 5;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	public override void OnMonsterUpkeep(Monster monster) {
		foreach (Monster target in CombatController.Instance.GetAlliedMonsters(monster)) {
			// The comparison is strict: with BuffTreshold 10, an ally needs at least 11 buffs to
			// gain the 5 stacks.
			if (!target.IsDead() && target.BuffManager.GetTotalBuffCount() > this.BuffTreshold) {
				target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.ChargeStacks);
			}
		}
	}

}
