using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class AbilityTests
{
	[Fact]
	public void FollowerAttackLightsATorch()
	{
		GameHost host = World.Boot();
		World.GiveAbility<AttackAbility>(a =>
		{
			a.HitTimings = new List<float> { 0.1f };
			a.InteractableTypes = new List<InteractableType> { default(InteractableType) };
		});
		Torch torch = World.Put<Torch>(new Vector2(120f, 48f), new Vector2(16f, 32f), MainScene.InteractLayer, t =>
		{
			t.IsEnkindled = false;
			t.ID = 7;
			t.ActivatesBoolOnEnkindle = "testTorchLit";
		});
		host.RunFrames(2);
		host.Press("Interact");
		host.RunFrames(30);
		Assert.True(torch.IsEnkindled);
		Assert.True(World.Player.Minimap.CurrentEntry.IsInteractableActivated(7));
		host.RunFrames(70);
		Assert.True(ProgressManager.Instance.GetBool("testTorchLit"));
		Assert.Equal(PlayerFollower.FollowerState.Idle, World.Player.Follower.State);
		World.NoExceptions(host);
	}

	[Fact]
	public void FollowerSwitchThroughTheMonsterSelector()
	{
		GameHost host = World.Boot();
		MonsterManager monsters = World.Player.Monsters;
		Assert.Same(monsters.Active[2], World.Player.Follower.Monster);
		host.Press("RightMonster");
		host.RunFrames(10);
		Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic));
		host.Press("Confirm");
		host.RunFrames(30);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.Same(monsters.Active[0], World.Player.Follower.Monster);
		World.NoExceptions(host);
	}

	[Fact]
	public void SwimmingOnlyInWater()
	{
		GameHost host = World.Boot();
		World.GiveAbility<SwimmingAbility>();
		host.Press("Interact");
		host.RunFrames(20);
		Assert.False(World.Player.Physics.IsSwimming);
		World.Put<Water>(new Vector2(240f, 200f), Vector2.zero, 0, w =>
		{
			w.tag = "Water";
			Blueprint.Add<tk2dTiledSprite>(w.gameObject).dimensions = new Vector2(480f, 200f);
		});
		World.Player.Physics.SetPlayerPosition(new Vector3(200f, 120f));
		host.RunFrames(3);
		host.Press("Interact");
		host.RunFrames(20);
		Assert.True(World.Player.Physics.IsSwimming);
		float y = World.Player.PlayerPosition.y;
		host.Press("Up", 30);
		Assert.True(World.Player.PlayerPosition.y > y + 20f);
		World.NoExceptions(host);
	}
}
