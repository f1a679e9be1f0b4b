using System.Linq;
using Host;
using Xunit;

public class EnemyAITests
{
	[Fact]
	public void AfterThePlayersTurnEachEnemyStrikesAPlayerMonsterThenThePlayerTurnReturns()
	{
		GameHost host = Fight.Start();
		CombatController combat = Fight.Combat;
		Fight.PlayerTurn(host);
		int health = combat.PlayerMonsters.Sum(m => m.CurrentHealth);
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 900), "the enemies act and hand the turn back");
		Assert.Equal(1, combat.TurnCount);
		Assert.All(combat.Enemies, e => Assert.True(e.MonsterActed && e.FinishedTurn));
		Assert.True(combat.PlayerMonsters.Sum(m => m.CurrentHealth) < health);
		World.NoExceptions(host);
	}
}
