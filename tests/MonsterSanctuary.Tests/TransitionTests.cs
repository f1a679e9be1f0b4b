using Host;
using UnityEngine;
using Xunit;

public class TransitionTests
{
	const string East = "TestArea_East";

	static void AssertArrivedIn(GameHost host, string scene)
	{
		World.NoExceptions(host);
		Assert.Equal(scene, GameController.Instance.CurrentSceneName);
		Assert.Equal(scene, World.Player.Minimap.CurrentEntry.MapData.SceneName);
		Assert.Equal(scene, GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>().MapData.SceneName);
		Assert.Empty(Object.FindObjectsOfType(typeof(MonsterEncounter)));   // the test area is gone
		Assert.True(GameStateManager.Instance.IsExploring());
	}

	[Fact]
	public void WalkingThroughTheRoomEdgeLeadsIntoTheNeighbourArea()
	{
		GameHost host = World.Boot();
		World.Put<Transition>(new Vector2(464f, 96f), new Vector2(16f, 128f), MainScene.InteractLayer);
		World.Area(host, East, new Vector2(1f, 0f), false, () => World.Put<Transition>(new Vector2(0f, 96f), new Vector2(16f, 128f), MainScene.InteractLayer));
		World.StandAt(host, 430f);
		host.Press("Right", 30);
		host.RunFrames(60);
		AssertArrivedIn(host, East);
		Assert.InRange(World.Player.PlayerPosition.x, 8f, 60f);
		Assert.True(World.Player.Physics.Collisions.below);
	}

	[Fact]
	public void TeleporterTakesThePlayerToAnotherVisitedTeleporter()
	{
		GameHost host = World.Boot();
		System.Type teleporter = typeof(Interactable).Assembly.GetType("Teleporter");   // internal class
		MapData east = World.Area(host, East, new Vector2(3f, 0f), false, () =>
			World.Put(teleporter, new Vector2(350f, 48f), new Vector2(16f, 32f), MainScene.InteractLayer, c => c.tag = "Teleporter"));
		east.HasTeleporter = true;
		World.Player.Minimap.CreateMinimapEntry(east).ExploreAll();
		World.StandAt(host, TestAreaScene.TeleporterPosition.x);   // at the test area's own
		host.Press("Interact");
		host.RunFrames(20);
		Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.IngameMenu));
		host.Press("Right");
		host.RunFrames(5);
		host.Press("Confirm");
		host.RunFrames(60);
		AssertArrivedIn(host, East);
		Assert.Equal(350f, World.Player.PlayerPosition.x);
	}
}
