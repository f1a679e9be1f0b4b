using System.Collections.Generic;
using Xunit;

public class MonsterArmyTests
{
	[Fact]
	public void DonatingMonstersPaysAndTheArmyReachingTheHostsFirstGoalGrantsItsReward()
	{
		Host.GameHost host = World.Boot();
		BaseItem material = host.Content.Reward.GetComponent<BaseItem>();   // each test monster's and each goal's reward
		var talk = new InteractTrigger();
		talk.Then(new MonsterArmyAction());
		NpcStage.Npc(talk);
		List<Monster> donated = PlayerController.Instance.Monsters.Inactive.GetRange(0, 2);
		int gold = PlayerController.Instance.Gold;

		NpcStage.Press(host, "Interact");
		Assert.Superset(new HashSet<string> { "Donate Egg", "Donate Monster", "Quit" }, new HashSet<string>(host.ScreenText()));
		NpcStage.Press(host, "Down");               // Donate Monster (no eggs to donate)
		foreach (Monster monster in donated)
		{
			NpcStage.Press(host, "Confirm");
			UIController.Instance.MonsterArmy.DonateMonsterMenu.SelectDisplayable(monster);
			NpcStage.Press(host, "Confirm");
			NpcStage.Press(host, "Confirm");        // "Donate ...?"
			NpcStage.Read(host);                    // thanks
			NpcStage.Press(host, "Confirm");        // the donation's rewards: Continue
			host.RunFrames(70);                     // the army's strength rises by 45 (a level-10 monster)
		}
		NpcStage.Read(host);                        // 90: the first goal (50) is reached
		NpcStage.Press(host, "Confirm");            // the goal's rewards: Continue
		NpcStage.Press(host, "Cancel");

		Assert.Equal(donated.ConvertAll(m => m.ID), ProgressManager.Instance.MonsterArmy.ConvertAll(e => e.MonsterId));
		Assert.DoesNotContain(donated[1], PlayerController.Instance.Monsters.Inactive);
		Assert.Equal(gold + 200, PlayerController.Instance.Gold);
		Assert.Equal(2 + 2, PlayerController.Instance.Inventory.GetItemQuantity(material));   // one a donation, two for the goal
		Assert.Equal(1, ProgressManager.Instance.MonsterArmyRewardsClaimed);
		Assert.True(GameStateManager.Instance.IsExploring());
		host.RunFrames(30);
		Assert.DoesNotContain(host.ScreenText(), text => text.StartsWith("Army Strength"));   // the closed menu left the screen
		World.NoExceptions(host);
	}
}
