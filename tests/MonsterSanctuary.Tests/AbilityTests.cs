using Host;
using UnityEngine;
using Xunit;

public class AbilityTests
{
	[Fact]
	public void FollowerAttackLightsATorchAndBreaksACrackedWall()
	{
		GameHost host = World.Boot();                            // the follower's own ability: the test monsters' attack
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
		Obstacle wall = World.Put<Obstacle>(new Vector2(120f, 48f), new Vector2(16f, 32f), MainScene.InteractLayer, o => o.ID = 8);
		host.RunFrames(2);
		host.Press("Interact");
		host.RunFrames(90);
		Assert.True(wall == null, "the cracked wall breaks");
		Assert.True(World.Player.Minimap.CurrentEntry.IsInteractableActivated(8));
		World.NoExceptions(host);
	}

	[Fact]
	public void FollowerAttackPushesACrateAway()
	{
		GameHost host = World.Boot();
		MoveableObstacle crate = World.Put<MoveableObstacle>(new Vector2(120f, 48f), new Vector2(32f, 32f), MainScene.InteractLayer);
		host.RunFrames(2);
		host.Press("Interact");
		host.RunFrames(90);
		Assert.Equal(152f, crate.transform.position.x, 1);   // a block's width onward, away from the player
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
		Assert.Contains(host.ScreenText(), t => t.Contains("Attack"));   // the follower's ability
		host.Press("Confirm");
		host.RunFrames(30);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.Same(monsters.Active[0], World.Player.Follower.Monster);
		Assert.DoesNotContain(host.ScreenText(), t => t == "Choose following monster" || t.Contains("Attack"));   // the closed selector and tooltip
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

	[Fact]
	public void FlyingLiftsThePlayerAndGrapplingPullsItUpToAnAnchor()
	{
		GameHost host = World.Boot();
		World.GiveAbility<FlyingAbility>(a => { a.FlyDuration = 0.5f; a.LiftVelocity = 150f; });
		float ground = World.Player.PlayerPosition.y, top = ground;
		host.Press("Interact");
		for (int i = 0; i < 120; i++, host.RunFrames(1))
			top = System.Math.Max(top, World.Player.PlayerPosition.y);
		Assert.InRange(top - ground, 80f, 110f);   // lifted for half a second, then falls back
		Assert.Equal(ground, World.Player.PlayerPosition.y);
		World.GiveAbility<GrapplingAbility>(a => a.GrapplingVisuals = EngineLoop.BuildAsset(() => Blueprint.Build("Hook", typeof(tk2dTiledSprite))));
		World.Put<GrapplingAnchor>(new Vector2(200f, 180f), Vector2.zero, 0);
		host.RunFrames(2);
		host.Press("Interact");
		host.RunFrames(60);
		Assert.Equal(new Vector2(200f, 164f), (Vector2)World.Player.PlayerPosition);   // hangs below the anchor
		Assert.True(World.Player.Physics.IsLifted);
		host.RunFrames(30);
		Assert.False(World.Player.Physics.IsLifted);
		Assert.DoesNotContain(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Hook(Clone)");   // the rope leaves with the grapple
		World.NoExceptions(host);
	}

	[Fact]
	public void RidingIsFasterUntilInteractAndGhostFormSlipsPastWildMonsters()
	{
		GameHost host = World.Boot();
		World.GiveAbility<MountAbility>();
		host.Press("Interact");
		host.RunFrames(20);
		Assert.True(World.Player.Physics.IsRiding);
		float x = World.Player.PlayerPosition.x;
		host.Press("Right", 30);
		float ridden = World.Player.PlayerPosition.x - x;
		host.Press("Interact");
		host.RunFrames(20);
		Assert.False(World.Player.Physics.IsRiding);
		x = World.Player.PlayerPosition.x;
		host.Press("Left", 30);
		Assert.InRange(ridden / (x - World.Player.PlayerPosition.x), 1.2f, 1.3f);
		World.GiveAbility<AvoidMonstersAbility>(a =>
		{
			a.GhostFormDuration = 4f;
			a.Anim = EngineLoop.BuildAsset(() => Blueprint.Build("GhostAnim", typeof(AnimElement)));
		});
		host.Press("Interact");
		host.RunFrames(70);
		host.Press("Right", 150);
		Assert.True(World.Player.PlayerPosition.x > TestAreaScene.EncounterPosition.x + 50f);   // walked through the wild monsters
		Assert.True(GameStateManager.Instance.IsExploring());
		host.RunFrames(100);
		Assert.False(World.Player.GhostForm);
		host.Press("Left", 150);
		Assert.True(GameStateManager.Instance.IsCombat());
		World.NoExceptions(host);
	}

	[Fact]
	public void TheFollowerLightsADarkRoomAndSummonsAnObstacleThePlayerCannotPass()
	{
		GameHost host = World.Boot();
		World.GiveAbility<LightAbility>(a => { a.TotalRadius = 4f; a.FalloffRadius = 2f; });
		World.Put<DarkRoomLightManager>(Vector2.zero, Vector2.zero, 0, m => m.LightColor = Color.white);
		host.RunFrames(2);
		Vector3 follower = World.Player.Follower.transform.position;
		tk2dRuntime.TileMap.ColorChannel light = CameraController.Instance.Map.ColorChannel;
		Assert.Equal(Color.white, light.GetColor((int)(follower.x / 16f), (int)(follower.y / 16f)));
		Assert.Equal(Color.black, light.GetColor(20, 10));
		GameObject box = EngineLoop.BuildAsset(() => Blueprint.Build("Box", typeof(tk2dSprite), typeof(SummonedObstacle), typeof(BoxCollider2D)));
		box.layer = MainScene.GroundLayer;
		box.GetComponent<BoxCollider2D>().size = box.GetComponent<tk2dSprite>().dimensions = new Vector2(32f, 32f);
		World.GiveAbility<SummonObstacleAbility>(a => a.Obstacle = box);
		host.Press("Interact");
		host.RunFrames(60);
		Object[] summoned = Object.FindObjectsOfType(typeof(SummonedObstacle));
		Assert.Single(summoned);
		host.Press("Right", 40);
		Assert.Equal(((SummonedObstacle)summoned[0]).transform.position.x - 22f, World.Player.PlayerPosition.x);   // blocked at its left side
		World.NoExceptions(host);
	}
}
