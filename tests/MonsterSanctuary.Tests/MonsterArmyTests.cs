using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MonsterArmyTests
{
	[Fact]
	public void DonatingAMonsterPaysAndTheFirstGoalGrantsItsReward()
	{
		Host.GameHost host = World.Boot();
		CraftMaterial prize = NpcStage.Item<CraftMaterial>("Army Prize");
		UIController.Instance.MonsterArmy.Rewards = new List<RewardData>
		{
			new RewardData { PointsRequired = 1, Quantity = 2, Rewards = new List<GameObject> { prize.gameObject } },
		};
		var talk = new InteractTrigger();
		talk.Then(new MonsterArmyAction());
		NpcStage.Npc(talk);
		Monster monster = PlayerController.Instance.Monsters.Inactive[0];
		int gold = PlayerController.Instance.Gold;

		NpcStage.Press(host, "Interact");
		NpcStage.Press(host, "Down");               // Donate Monster (no eggs to donate)
		NpcStage.Press(host, "Confirm");
		UIController.Instance.MonsterArmy.DonateMonsterMenu.SelectDisplayable(monster);
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Confirm");            // "Donate ...?"
		NpcStage.Read(host);                        // thanks
		NpcStage.Press(host, "Confirm");            // the donation's rewards: Continue
		host.RunFrames(70);                         // the army's strength rises, the goal is reached
		NpcStage.Read(host);
		NpcStage.Press(host, "Confirm");            // the goal's rewards: Continue
		NpcStage.Press(host, "Cancel");

		MonsterArmyEntry entry = Assert.Single(ProgressManager.Instance.MonsterArmy);
		Assert.Equal(monster.ID, entry.MonsterId);
		Assert.DoesNotContain(monster, PlayerController.Instance.Monsters.Inactive);
		Assert.Equal(gold + 100, PlayerController.Instance.Gold);
		Assert.Equal(2, PlayerController.Instance.Inventory.GetItemQuantity(prize));
		Assert.Equal(1, ProgressManager.Instance.MonsterArmyRewardsClaimed);
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}
}
