using Host;
using UnityEngine;
using Xunit;

public class MapTests
{
	static int Shown(Component root) { return root.GetComponentsInChildren<MinimapTileView>().Length; }

	[Fact]
	public void ExploredScreensShowOnTheMinimapAndTheMap()
	{
		GameHost host = World.Boot(h => h.Content.TestAreaMap.Size = new Vector2(2f, 1f));
		MinimapEntry entry = World.Player.Minimap.CurrentEntry;
		Assert.True(entry.IsExplored(0, 0));
		Assert.False(entry.IsExplored(1, 0));
		Assert.Equal(1, Shown(UIController.Instance.Minimap));

		World.Put<BoxCollider2D>(new Vector2(720f, 16f), Vector2.zero, MainScene.GroundLayer, c => c.size = new Vector2(480f, 32f));
		World.StandAt(host, 600f);
		Assert.True(entry.IsExplored(1, 0));
		Assert.Equal(new Vector2(1f, 0f), World.Player.Minimap.PlayerPosition);
		Assert.Equal(2, Shown(UIController.Instance.Minimap));

		host.Press("Map");
		host.RunFrames(10);
		MapMenu map = UIController.Instance.IngameMenu.Map;
		Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.IngameMenu));
		Assert.True(map.gameObject.activeInHierarchy);
		Assert.Equal(2, Shown(map.Root.transform));
		float x = map.Root.transform.localPosition.x;
		host.Press("Right", 30);                   // scrolls the map to the right
		Assert.True(map.Root.transform.localPosition.x < x - 5f);
		host.Press("Cancel");
		host.RunFrames(10);
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}
}
