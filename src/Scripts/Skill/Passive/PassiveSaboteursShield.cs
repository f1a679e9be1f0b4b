/*
 * On applying a debuff to an enemy outside a preview, shields the applier for Percent of its
 * defense × intensity. Example: defense 60 × 0.5 × 1 gives 30.
 */
using UnityEngine;

/// <summary>
/// 对敌人施加减益时，按自身防御值的比例获得护盾
/// </summary>
public class PassiveSaboteursShield : PassiveSkill
{
	public float Percent = 0.5f;

    public override void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, 
        BuffManager.DebuffType debuffType, float intensity)
    {
        if (action != null && IsPreview(action))
            return;
		int shieldAmount = Mathf.RoundToInt((float)applier.GetStat(EStat.Defense) * this.Percent * intensity);
		applier.AddShield(applier, shieldAmount);
	}
}
