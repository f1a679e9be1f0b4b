using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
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

	/// <summary>Runs frames until done, and returns the positions, frame by frame, of each new "Spark(Clone)".</summary>
	static List<List<Vector3>> Sparks(GameHost host, Func<bool> done)
	{
		Func<IEnumerable<Transform>> sparks = () => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "Spark(Clone)");
		HashSet<Transform> earlier = new HashSet<Transform>(sparks());
		Dictionary<Transform, List<Vector3>> paths = new Dictionary<Transform, List<Vector3>>();
		for (int i = 0; i < 900 && !done(); i++)
		{
			host.RunFrames(1);
			foreach (Transform spark in sparks().Where(t => !earlier.Contains(t)))
			{
				if (!paths.ContainsKey(spark))
					paths[spark] = new List<Vector3>();
				paths[spark].Add(spark.position);
			}
		}
		return paths.Values.ToList();
	}

	/// <summary>The spark showed at the offset from the point it ended on, and got there in small steps.</summary>
	static void FlewFrom(Vector3 offset, List<Vector3> path)
	{
		Assert.True(Vector3.Distance(path[0] - path[path.Count - 1], offset) < 10f, "starts at its offset from where it ends");
		for (int i = 1; i < path.Count; i++)
			Assert.True(Vector3.Distance(path[i - 1], path[i]) < 10f, "moves step by step");
	}

	[Fact]
	public void AMovingParticleFliesItsWholePathToEachTargetInTurnAndFromTheMirroredSideWhenAnEnemyCastsIt()
	{
		GameHost host = Fight.Encounter();
		CombatController combat = Fight.Combat;
		GameObject skill = Fight.Skill("Sparks", ETargetType.AllEnemies, 100, typeof(ActionMovingParticle));
		ActionMovingParticle moving = skill.GetComponent<ActionMovingParticle>();
		moving.ParticleEffect = EngineLoop.BuildAsset(() => Blueprint.Build("Spark", typeof(ParticleSystem)));
		moving.MoveFromOffset = new Vector3(-100f, 100f, 0f);
		moving.moveDuration = 0.4f;
		moving.MultipleEnemiesDelay = 0.2f;
		moving.FlipDependingOnEnemies = true;
		PlayerController.Instance.Monsters.Active[0].SkillManager.Actions.Insert(0, skill.GetComponent<BaseAction>());
		Monster caster = combat.Enemies[0];
		caster.SkillManager.Actions.Clear();
		caster.SkillManager.Actions.Add(skill.GetComponent<BaseAction>());
		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));

		Monster actor = combat.CurrentMonster;
		Fight.Keys(host, "Confirm", "Confirm");
		List<List<Vector3>> paths = Sparks(host, () => actor.FinishedTurn && Fight.PlayerChooses());
		Assert.Equal(2, paths.Count);                            // one on each enemy, the second 0.2 s later
		Assert.All(paths, path => FlewFrom(new Vector3(-100f * combat.Direction, 100f, 0f), path));

		Fight.PlayerTurn(host);
		paths = Sparks(host, Fight.PlayerChooses);               // the enemy's cast, from the other side
		Assert.Equal(3, paths.Count);
		Assert.All(paths, path => FlewFrom(new Vector3(100f * combat.Direction, 100f, 0f), path));
		World.NoExceptions(host);
	}
}
