using Host;
using UnityEngine;
using Xunit;

public class InteractableTests
{
	static Door PutDoor() { return World.Put<Door>(new Vector2(90f, 64f), new Vector2(16f, 64f), MainScene.InteractLayer, d => d.ID = 3); }

	[Fact]
	public void LockedDoorOpensWithTheAreaKeyAndStaysOpen()
	{
		GameHost host = World.Boot();
		Door door = PutDoor();
		host.RunFrames(2);
		host.Press("Interact");
		host.RunFrames(30);
		Assert.Contains("Keeper Stronghold key required", host.ScreenText());
		host.Press("Confirm");
		host.RunFrames(30);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.False(door == null);

		var key = EngineLoop.BuildAsset(() => new GameObject("Key").AddComponent<KeyItem>());
		key.Area = World.Player.Minimap.CurrentEntry.MapData.MapArea;
		World.Player.Inventory.AddItem(key);
		host.Press("Interact");
		host.RunFrames(40);
		Assert.True(door == null);
		Assert.Null(World.Player.Inventory.GetKey(key.Area));
		Assert.True(World.Player.Minimap.CurrentEntry.IsInteractableActivated(3));
		Door again = PutDoor();
		host.RunFrames(2);
		Assert.True(again == null);
		World.NoExceptions(host);
	}

	[Fact]
	public void RopeBridgeSagsUnderThePlayerAndSpringsBack()
	{
		GameHost host = World.Boot();
		RopeBridge bridge = World.Put<RopeBridge>(new Vector2(80f, 40f), new Vector2(16f, 16f), MainScene.InteractLayer);
		float rest = bridge.transform.position.y;
		host.RunFrames(30);
		Assert.True(bridge.transform.position.y < rest - 0.3f);
		World.StandAt(host, 300f);
		host.RunFrames(60);
		Assert.Equal(rest, bridge.transform.position.y, 1);
		World.NoExceptions(host);
	}
}
