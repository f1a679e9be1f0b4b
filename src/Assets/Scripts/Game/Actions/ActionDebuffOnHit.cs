/*
 * Gives each real, undodged hit of an ActionDamage on the same object a chance to apply one
 * debuff, rolled against ApplyChance times the target's debuff probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionDebuffOnHit : ActionModifier
{
	public BuffManager.DebuffType Debuff;
    public float ApplyChance = 0.2f;

    protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();
    /// <summary>
    /// Fills the list with Debuff on the first call only; later changes to Debuff are not picked
    /// up.
    /// </summary>
    public List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        if(overlayDebuffs.Count == 0)
        {
            overlayDebuffs.Add(Debuff);
        }
        return overlayDebuffs;
    }

    public void ApplyDebuff(Monster monster)
    {
        if (UnityEngine.Random.Range(0f, 1f) > ApplyChance * monster.CurrentStats.DebuffProbability)
            return;

        monster.BuffManager.AddDebuff(Action.Caster, Debuff, Action);
    }
	
	/// <summary>
	/// Continues a mass-target tooltip after a comma, otherwise starts a new line.
	/// </summary>
	public string GetTooltip(BaseAction action)
	{
		string tooltip;
		
		if (action.TargetType == ETargetType.AllEnemies)
			tooltip = ", ";
        else
            tooltip = Utils.GetTooltipNewLine();

		tooltip += string.Format(Utils.LOCA("Every hit has a {0} chance to apply {1}", ELoca.UI),
            GameDefines.FormatTextAsInfo((ApplyChance * 100) + "%", false),
            GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(Debuff), false)
            + " (" + Utils.LOCA("Debuff", ELoca.UI) + ")");
		
		tooltip += ".";
		
		return tooltip;
	}
}
