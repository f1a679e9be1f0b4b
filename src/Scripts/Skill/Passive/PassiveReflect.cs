/*
 * When hit outside a preview, the monster deals back part of the damage to the attacker. It uses
 * ReflectAmount normally and ReflectKeeperBattles in keeper battles.
 */
using UnityEngine;

public class PassiveReflect : PassiveSkill
{
	public float ReflectAmount = 0.25f;
	public float ReflectKeeperBattles = 0.2f;

    public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
		if (action.IsPreview())
			return;
		var reflectFactor = CombatController.Instance.CurrentEncounter.IsKeeperBattle
			? ReflectKeeperBattles
			: ReflectAmount;

		// Uses damage as it stands when this hook runs. Example: 80 × 0.25 reflects 20, or 16 in a
		// keeper battle.
		attacker.Hit(Mathf.RoundToInt(reflectFactor * damage), false, action.GetElement(attacker), action.TypeElement, 0.2f, true,
			true);
    }
}
