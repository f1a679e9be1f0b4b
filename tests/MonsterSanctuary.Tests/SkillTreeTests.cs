using System.Collections.Generic;
using System.Linq;
using Host;
using Xunit;

public class SkillTreeTests
{
	static List<string> Actions(Monster monster) { return monster.SkillManager.Actions.ConvertAll(a => a.Name); }

	[Fact]
	public void LearningATierSkillSpendsAPointItsUpgradeReplacesItOnlyAfterItAndOffersItsLevelInAFight()
	{
		GameHost host = World.Boot();
		SkillTree tree = host.Content.Monsters[0].GetComponent<SkillTree>();   // tier 1: Heavy Strike
		BaseAction heavier = JobKit.Asset<BaseAction>(2003, a => { a.Name = "Heavier Strike"; a.ParentAction = tree.Tier1Skills[0].GetComponent<BaseAction>(); });
		tree.Tier2Skills = new List<UnityEngine.GameObject> { heavier.gameObject };
		Monster monster = World.Player.Monsters.AddMonsterByPrefab(host.Content.Monsters[0], EShift.Normal);
		World.Player.Monsters.SwitchMonsters(World.Player.Monsters.Active[0], monster);
		int points = monster.SkillManager.SkillPoints;
		JobKit.Menu(host, 2);            // its skill tree, on Heavy Strike

		JobKit.Press(host, "Down");      // Heavier Strike, whose parent is not learned yet
		JobKit.Press(host, "Confirm");
		Assert.Contains("Didn't learn prerequisite skill", host.ScreenText());
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Up");
		JobKit.Press(host, "Confirm");
		Assert.Contains("Learn Heavy Strike?", host.ScreenText());
		JobKit.Press(host, "Confirm");
		Assert.Equal(new[] { "Strike", "Heavy Strike" }, Actions(monster));
		JobKit.Press(host, "Down");
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Confirm");
		Assert.Equal(new[] { "Strike", "Heavier Strike" }, Actions(monster));
		Assert.Equal(new[] { "Heavy Strike" }, monster.SkillManager.ParentActions.ConvertAll(a => a.Name));
		Assert.Equal(points - 2, monster.SkillManager.SkillPoints);

		Fight.Keys(host, "Cancel", "Cancel", "Cancel");   // back to exploring, then into a fight: Interact on the upgrade offers its levels
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 60));
		Fight.WalkIntoTheWildMonsters(host);
		Assert.True(Fight.RunUntil(host, () => CombatUIController.Instance.StartMenu.Menu.IsSelecting, 120));
		host.RunFrames(30);
		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		Fight.Keys(host, "Down", "Interact");
		Assert.Contains("Heavy Strike", host.ScreenText());
		int health = Fight.Combat.Enemies.Sum(e => e.CurrentHealth);
		Fight.Keys(host, "Down", "Confirm", "Confirm");   // Heavy Strike (Heavier Strike here does no damage) on an enemy
		Assert.True(Fight.RunUntil(host, () => Fight.Combat.CurrentMonster != monster, 300));
		Assert.True(Fight.Combat.Enemies.Sum(e => e.CurrentHealth) < health);
		World.NoExceptions(host);
	}

	[Fact]
	public void LearningAPassiveThatRaisesABaseStatShowsItsBonusBar()
	{
		GameHost host = World.Boot();
		Monster monster = World.Player.Monsters.Active[0];
		int attack = monster.CalculatedBaseStats.attack;
		JobKit.Menu(host, 2);            // its skill tree, on Heavy Strike; Attack Up below it
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Down");
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Confirm");
		Assert.Equal(new[] { "Attack Up" }, monster.SkillManager.Passives.ConvertAll(p => p.Name));
		Assert.Equal(attack + 1, monster.CalculatedBaseStats.attack);
		Assert.False(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic));
		World.NoExceptions(host);
	}
}
