/*
 * Equipment that adds a bonus hit to every damage action. The hit lands on the action's single
 * target or, for a group, on the monster with the most current health.
 */
using System;
using UnityEngine;
public class EquipmentDamageHit : Equipment
{
	public override void OnActionDamageStarted(ActionDamage action, float intensity)
	{
		if (action.Action.Target is Monster)
		{
			this.target = (Monster)action.Action.Target;
		}
		else
		{
			this.target = null;
			// Ties keep the earlier monster. An empty list leaves target null.
			foreach (Monster monster in ((MonsterList)action.Action.Target).Monsters)
			{
				if (this.target == null || monster.CurrentHealth > this.target.CurrentHealth)
				{
					this.target = monster;
				}
			}
		}
		// Example: Damage 0.2 with an attack stat of 50 and intensity 1 queues a 10-damage hit,
		// 0.4 after the last hit already queued on that monster.
		float bonusDamage = this.Damage * action.GetAttackStatValue() * intensity;
		action.AddDamageToQueue(this.target, bonusDamage, action.GetLastDamageQueueItemForMonster(this.target).time + 0.4f, null, EProcType.None);
		if (action.gameObject.scene.name != null)
		{
			action.Action.Duration += 0.4f;
			// After the add, the last queued item is the bonus hit, so the effect plays 0.2 before
			// it lands. The monster is passed into the timer, so a later overwrite of the target
			// field does not redirect it.
			Timer.StartTimer(action.gameObject, action.GetLastDamageQueueItemForMonster(this.target).time - 0.2f, new Timer.TimeoutFunctionMonster(this.ProcAnimElement), this.target);
		}
	}

	public void ProcAnimElement(Monster target)
	{
        global::AnimElement.PlayAnimElement(this.AnimElement, target.GetCenterPosition(), target.Direction == -1, false);
	}

	public override string GetTooltip(int variation)
	{
		string tooltip = base.GetTooltip(variation);
		if (tooltip != string.Empty)
		{
			tooltip += "\n";
		}
		tooltip += string.Format(Utils.LOCA("Each attack triggers an additional {0} damage hit.", ELoca.UI), GameDefines.FormatTextAsInfo(this.Damage * 100f + "%", false));
		return tooltip;
	}

	public float Damage = 0.2f;

	public GameObject AnimElement;

	private Monster target;
}
