/*
 * Equipment that may debuff the target on each damage hit. It checks both configured debuffs
 * against the target and rolls once. On success it applies one of them, choosing between the two
 * at even odds when both are allowed.
 */
using System;
using UnityEngine;
public class EquipmentDebuffOnHit : Equipment
{
	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
	{
		if (action.gameObject.scene.name == null)
		{
			return;
		}
		bool canApplyDebuff1 = target.BuffManager.CanApplyDebuff(this.Debuff1, action.Action.Caster);
		bool canApplyDebuff2 = target.BuffManager.CanApplyDebuff(this.Debuff2, action.Action.Caster);
		// The roll is scaled by the target's DebuffProbability: Chance 0.25 against 0.8 succeeds
		// below 0.2. When neither debuff can apply, nothing is rolled.
		if ((canApplyDebuff1 || canApplyDebuff2) && UnityEngine.Random.Range(0f, 1f) < this.Chance * target.CurrentStats.DebuffProbability)
		{
			if (canApplyDebuff1 && canApplyDebuff2)
			{
				target.BuffManager.AddDebuff(action.Action.Caster, (UnityEngine.Random.Range(0f, 1f) < 0.5f) ? this.Debuff1 : this.Debuff2, action.Action, false);
			}
			else if (canApplyDebuff1)
			{
				target.BuffManager.AddDebuff(action.Action.Caster, this.Debuff1, action.Action, false);
			}
			else
			{
				target.BuffManager.AddDebuff(action.Action.Caster, this.Debuff2, action.Action, false);
			}
		}
	}

	public override string GetTooltip(int variation)
	{
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			text += "\n";
		}
		// The percentage is formatted with the game's culture info.
		string value = GameDefines.FormatTextAsInfo((this.Chance * 100f).ToString(Utils.GetCultureInfo()) + "%", false);
        string debuff1Text = GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(this.Debuff1), false) + GameDefines.GetSpaceChar() + "(" + Utils.LOCA("Debuff", ELoca.UI) + ")";
        string debuff2Text = GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(this.Debuff2), false) + GameDefines.GetSpaceChar() + "(" + Utils.LOCA("Debuff", ELoca.UI) + ")";
		text += string.Format(Utils.LOCA("Every hit has a {0} chance to apply {1} or {2}.", ELoca.UI), value, debuff1Text, debuff2Text);
		return text;
	}

	public BuffManager.DebuffType Debuff1;

	public BuffManager.DebuffType Debuff2;

	public float Chance;
}
