using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class BuffTests
{
	[Fact]
	public void APassiveBuffsAnAllyACharmShieldsItsWearerAndAPoisonedEnemyLosesATenthOfItsHealthEachTurn()
	{
		GameHost host = Fight.Encounter();
		CombatController combat = Fight.Combat;
		Monster[] party = PlayerController.Instance.Monsters.Active.Take(3).ToArray();
		GameObject passive = EngineLoop.BuildAsset(() => Blueprint.Build("Rallying", typeof(PassiveStartTurnBuff)));
		passive.GetComponent<PassiveStartTurnBuff>().BuffType = BuffManager.BuffType.Might;
		party[0].SkillManager.LearnSkill(passive);
		EquipmentShield charm = EngineLoop.BuildAsset(() => Blueprint.Build("Charm", typeof(EquipmentShield))).GetComponent<EquipmentShield>();
		charm.ShieldType = EquipmentShield.EShieldType.OnStartCombat;
		charm.ShieldAmount = 40;
		party[1].Equipment.Equip(charm, EquipmentManager.EquipmentSlot.Accessorie1);
		GameObject venom = Fight.Skill("Venom", ETargetType.SingleEnemy, 0, typeof(ActionDebuff));
		venom.GetComponent<ActionDebuff>().Debuffs = new List<BuffManager.DebuffType> { BuffManager.DebuffType.Poison };
		party[1].SkillManager.Actions.Insert(0, venom.GetComponent<BaseAction>());

		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		Monster mighty = party.Single(m => m.BuffManager.HasBuff(BuffManager.BuffType.Might));   // at the player's upkeep
		Assert.Equal(1.2f, mighty.BuffManager.GetAttackDamageMultiplier(EDamageType.Physical), 3);
		Assert.True(party[1].Shield > 0 && party[2].Shield == 0);
		Assert.DoesNotContain("Might", host.ScreenText());
		Rewired.ReInput.Feed.Press("BuffInfo", 1f);              // held: the overlay names the buffs in the fight
		host.RunFrames(10);
		Assert.Contains("Might", host.ScreenText());
		Rewired.ReInput.Feed.Release("BuffInfo");
		host.RunFrames(10);
		Assert.False(UIController.Instance.BuffInfoOverlay.IsOpen);

		Fight.Act(host);
		Fight.Act(host);                                         // the second monster's first skill: Venom
		Monster poisoned = combat.Enemies.Single(e => e.BuffManager.HasDebuff(BuffManager.DebuffType.Poison));
		Fight.Act(host);
		int health = poisoned.CurrentHealth;
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 900));
		Assert.Equal(health - Mathf.RoundToInt(poisoned.MaxHealth * 0.1f), poisoned.CurrentHealth);   // at the enemies' upkeep
		World.NoExceptions(host);
	}
}
