using Host;
using Xunit;

public class CombatTurnTests
{
	[Fact]
	public void EachMonsterStrikesOnceBuildingTheComboThenTheEnemiesTurnComes()
	{
		GameHost host = Fight.Start();
		CombatController combat = Fight.Combat;
		Monster target = combat.Enemies[0];
		int health = target.CurrentHealth;
		Fight.Act(host);                                         // Strike (the highlighted skill) on the first enemy
		int firstHit = health - target.CurrentHealth;
		Assert.True(firstHit > 0 && combat.PlayerMonsters[0].FinishedTurn);
		Assert.Same(combat.PlayerMonsters[1], combat.CurrentMonster);
		Assert.Equal(1.05f, combat.ComboMeter.GetDamageMultiplicator(), 3);
		Fight.Act(host);
		Fight.Act(host);
		Assert.False(combat.IsPlayerTurn);
		Assert.True(target.CurrentHealth < health - 2 * firstHit, "later hits gain from the combo");
		World.NoExceptions(host);
	}
}
