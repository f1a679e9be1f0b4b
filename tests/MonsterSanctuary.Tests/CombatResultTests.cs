using System.Linq;
using Host;
using Xunit;

public class CombatResultTests
{
	static bool InState(CombatController.CombatStates s) { return Fight.Combat.State.IsState(s); }

	[Fact]
	public void WinningShowsResultRewardsAndExpThenReturnsToExploring()
	{
		GameHost host = Fight.Start();
		MonsterEncounter encounter = Fight.Combat.CurrentEncounter;
		Monster[] enemies = Fight.Combat.Enemies.ToArray(), party = PlayerController.Instance.Monsters.Active.ToArray();
		int exp = enemies.Sum(e => e.GetExpReward()), gold = PlayerController.Instance.Gold, expBefore = party[5].CurrentExp;
		party[0].CurrentExp = party[0].ExpNeeded - 1;
		int points = party[0].SkillManager.SkillPoints;
		foreach (Monster enemy in enemies)
			enemy.CurrentHealth = 1;

		Fight.PlayerTurn(host);
		Assert.True(InState(CombatController.CombatStates.VictoryScreen) && Fight.Combat.WonCombat);
		Assert.True(Fight.RunUntil(host, () => InState(CombatController.CombatStates.ResultScreen), 120));
		Fight.Keys(host, "Confirm");                             // skip the counters
		Assert.InRange(Fight.Combat.CombatResult.StarsGained, 1, 6);
		Fight.Keys(host, "Confirm");                             // claim the reward
		host.RunFrames(20);
		Assert.True(PopupController.Instance.IsOpen);
		Assert.Contains("Reward", host.ScreenText());
		Assert.Contains("Continue", host.ScreenText());          // the first popup shows its items too
		Assert.True(PlayerController.Instance.Gold > gold);
		Assert.True(PlayerController.Instance.Inventory.GetItemQuantity(host.Content.Reward.GetComponent<BaseItem>()) >= 1);

		Fight.Keys(host, "Confirm");                             // "Continue"
		Assert.True(Fight.RunUntil(host, () => InState(CombatController.CombatStates.ExpScreen), 60));
		host.RunFrames(30);
		Assert.Contains("Exp reward: " + exp, host.ScreenText());
		Fight.Keys(host, "Confirm", "Confirm");                  // grant the rest at once, close
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 120));
		Assert.DoesNotContain(host.ScreenText(), t => t == "Retreat (x1)" || t == party[1].CurrentMana.ToString());   // the start menu's button, the combat menu's mana bars: gone with their closed lists
		Assert.Equal(expBefore + exp, party[5].CurrentExp);      // the backups too
		Assert.Equal(11, party[0].Level);
		Assert.Equal(points + 1, party[0].SkillManager.SkillPoints);
		Assert.True(encounter.IsCompleted);
		Assert.True(ProgressManager.Instance.ContainsSolvedEncounter(GameController.Instance.CurrentSceneName, encounter.ID));
		Assert.All(enemies, e => Assert.True(e == null));
		World.NoExceptions(host);
	}

	[Fact]
	public void LosingAWildFightCostsGoldAndLeavesTheMonstersStanding()
	{
		GameHost host = Fight.Start();
		MonsterEncounter encounter = Fight.Combat.CurrentEncounter;
		int gold = PlayerController.Instance.Gold, loss = encounter.LoseGoldAmount;
		foreach (Monster monster in Fight.Combat.PlayerMonsters)
			monster.CurrentHealth = 1;
		for (int i = 0; i < 3000 && !Fight.Ended(); i++)
			if (Fight.PlayerChooses())
				Fight.Act(host);
			else
				host.RunFrames(1);
		Assert.False(Fight.Combat.WonCombat);
		Assert.True(Fight.RunUntil(host, () => PopupController.Instance.IsOpen, 120));
		host.RunFrames(20);
		Assert.Contains("Lost Battle!", host.ScreenText());
		Assert.True(loss > 0);
		Assert.Equal(gold - loss, PlayerController.Instance.Gold);
		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 120));
		Assert.False(encounter.IsCompleted);
		Assert.Equal(2, GameController.Instance.EnemiesSpawned.Count(e => e != null && !e.IsDead()));
		World.NoExceptions(host);
	}
}
