using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class InfinityArenaTests
{
	[Fact]
	public void ArenaRunFightsRoundsFromTheUnlockedPoolAndRewardsTheLevelReached()
	{
		GameHost host = World.Boot();
		List<GameObject> monsters = host.Content.Monsters;
		foreach (GameObject m in monsters)
			m.GetComponent<Monster>().DifficultyRating = 2;   // three make a round of difficulty 6, within the arena's 4..6
		var npc = JobKit.Put<InfinityArenaNPC>(new Vector3(240f, 40f), n =>
		{
			n.Encounter = JobKit.Encounter(EEncounterType.InfinityArena);
			n.MonsterDefines = new List<InfinityArenaNPC.MonsterDefine>
			{
				new InfinityArenaNPC.MonsterDefine { MonsterList = new List<GameObject> { monsters[1], monsters[2] } },
				new InfinityArenaNPC.MonsterDefine { Champion = monsters[8], MonsterList = new List<GameObject> { monsters[5] } },
			};
			n.RareRewards = new List<InfinityArenaNPC.RareRewardDefine>();
			n.LowRewards = new List<GameObject> { host.Content.Reward };
			n.LowRewardsAdvanced = n.LowRewards;
		});
		host.RunFrames(2);

		npc.Interact();
		host.RunFrames(30);
		JobKit.Press(host, "Confirm", 90);   // "Start a new Infinity Arena run?"
		CombatController cc = CombatController.Instance;
		Assert.Same(npc.Encounter, cc.CurrentEncounter);
		Assert.Same(npc, cc.InfinityArenaNPC);
		Assert.Equal(15, npc.CurrentLevel);   // start level of the lowest keeper rank
		Assert.Equal(3, cc.Enemies.Count);
		Assert.All(cc.Enemies, m => Assert.Contains(m.Name, new[] { "Testling 2", "Testling 3" }));   // Testling 6 waits for its champion
		Assert.All(cc.Enemies, m => Assert.Equal(15, m.Level));

		// A won round (a 3-star result) raises the level and starts the next round.
		cc.WonCombat = true;
		cc.CombatResult.InfinityLevelIncrease = 4;
		cc.OnEndCombatFinished();
		host.RunFrames(90);
		Assert.Equal(19, npc.CurrentLevel);
		Assert.Equal(GameStateManager.GameStates.Combat, GameStateManager.Instance.State.CurrentState.ID);
		Assert.All(cc.Enemies, m => Assert.Equal(19, m.Level));

		// A lost round ends the run: (19 - 15 + 5) / 5 = 1 common reward, then back to exploring.
		cc.WonCombat = false;
		cc.OnEndCombatFinished();
		JobKit.Press(host, "Confirm");   // "You reached level 19"
		JobKit.Press(host, "Confirm");   // the rewards
		Assert.Equal(1, World.Player.Inventory.GetItemQuantity(host.Content.Reward.GetComponent<BaseItem>()));
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}
}
