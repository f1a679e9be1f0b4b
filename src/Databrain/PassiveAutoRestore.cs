/// <summary>
/// When a damaging action starts outside previews, removes one random debuff from the living ally
/// with the most debuffs. Ties keep the first, and nothing happens if no ally has debuffs.
/// </summary>
public class PassiveAutoRestore : PassiveSkill
{
	public override void OnActionDamageStarted(ActionDamage action)
	{
		if (IsPreview(action.Action))
			return;

		Monster caster = action.Action.Caster;

		Monster target = null;
		int maxDebuffs = 0;
		foreach (Monster m in CombatController.Instance.GetAlliedMonsters(caster))
		{
			int debuffs = m.BuffManager.GetTotalDebuffCount();
			if (!m.IsDead() && debuffs > maxDebuffs)
			{
				target = m;
				maxDebuffs = debuffs;
			}
		}

		if (target != null)
		{
			target.BuffManager.RemoveRandomDebuff();
		}
	}
}
