using System;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Set-up shared by the tests that play in the test game (exploration, abilities, interactables, transitions, map, and
/// the kits NpcStage, JobKit, Fight and OnlineArena): the test game in the test area (one screen, floor up to y 32, walls at x 0
/// and 480, the player at x 80), objects placed into the current area, and the check that no game script threw.</summary>
static class World
{
	public static PlayerController Player { get { return PlayerController.Instance; } }

	/// <summary>Boots in a fresh working and data folder (no settings or saves of an earlier test); the test area loads in the
	/// next frame, so beforeArea may still change its content.</summary>
	public static GameHost Boot(Action<GameHost> beforeArea = null)
	{
		MonsterSanctuary.Tests.Play.FreshData();
		GameHost host = GameHost.Boot(null);
		if (beforeArea != null)
			beforeArea(host);
		host.RunFrames(5);
		Assert.True(GameStateManager.Instance.IsExploring());
		return host;
	}

	public static T Put<T>(Vector3 position, Vector2 size, int layer, Action<T> setup = null) where T : Component
	{ return (T)Put(typeof(T), position, size, layer, c => { if (setup != null) setup((T)c); }); }

	/// <summary>An object of the current area (with a box collider of the size on the layer, unless zero) carrying the
	/// component; setup and the host's wiring set its fields before it wakes.</summary>
	public static Component Put(Type type, Vector3 position, Vector2 size, int layer, Action<Component> setup)
	{
		Scene active = SceneManager.GetActiveScene();
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameController.Instance.CurrentSceneName));
		var go = new GameObject(type.Name);
		SceneManager.SetActiveScene(active);
		go.SetActive(false);
		go.layer = layer;
		go.transform.position = position;
		if (size != Vector2.zero)
			go.AddComponent<BoxCollider2D>().size = size;
		Component c = Blueprint.Add(go, type);
		setup(c);
		new Wiring().Fill(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>Registers a one-screen area scene at the grid position (the test area's map area): map settings, tile map,
	/// floor, and what build adds. Its map data joins the world's maps.</summary>
	public static MapData Area(GameHost host, string scene, Vector2 position, bool indoor, Action build)
	{
		MapData data = Content.Map(scene, host.Content.TestAreaMap.MapArea);
		data.Position = position;
		data.IsIndoor = indoor;
		GameController.Instance.WorldData.Maps.Add(data);
		EngineLoop.RegisterScene(scene, () =>
		{
			GameObject settings = Blueprint.Build("MapSettings", typeof(MapSettings));
			settings.tag = "MapSettings";
			settings.GetComponent<MapSettings>().MapData = data;
			GameObject tilemap = Blueprint.Build("Tilemap", typeof(tk2dTileMap));
			tilemap.tag = "Tilemap";
			tilemap.GetComponent<tk2dTileMap>().width = 30;
			tilemap.GetComponent<tk2dTileMap>().height = 20;
			Put<BoxCollider2D>(new Vector2(240f, 16f), Vector2.zero, MainScene.GroundLayer, c => c.size = new Vector2(480f, 32f));
			build();
		});
		return data;
	}

	public static void StandAt(GameHost host, float x)
	{
		Player.Physics.SetPlayerOnGround(new Vector3(x, 64f));
		host.RunFrames(2);
	}

	/// <summary>Gives the follower's monster another explore ability.</summary>
	public static void GiveAbility<T>(Action<T> setup = null) where T : ExploreAbility
	{
		var go = new GameObject(typeof(T).Name);
		T ability = go.AddComponent<T>();
		if (setup != null)
			setup(ability);
		Player.Follower.Monster.ExploreAction = go;
	}

	public static void NoExceptions(GameHost host) { Assert.True(host.Exceptions.Count == 0, string.Join("\n", host.Exceptions)); }
}

public class ExplorationTests
{
	[Fact]
	public void PlayerWalksIntoAWallJumpsAndTheCameraFollows()
	{
		GameHost host = World.Boot();
		PlayerController pc = World.Player;
		host.Press("Left", 90);
		Assert.InRange(pc.PlayerPosition.x, 5f, 7f);   // stopped by the wall at x 0 (collider 12 wide)
		host.Press("Right", 40);
		Assert.InRange(pc.PlayerPosition.x, 40f, 100f);
		Assert.Equal(1, pc.Direction);
		float groundY = pc.PlayerPosition.y, cameraY = CameraController.Instance.transform.position.y, top = groundY, cameraTop = cameraY;
		Rewired.ReInput.Feed.Press("Jump");
		for (int i = 0; i < 90; i++)
		{
			host.RunFrames(1);
			if (i == 10)
				Rewired.ReInput.Feed.Release("Jump");
			top = Math.Max(top, pc.PlayerPosition.y);
			cameraTop = Math.Max(cameraTop, CameraController.Instance.transform.position.y);
		}
		Assert.InRange(top - groundY, 100f, 140f);
		Assert.True(cameraTop > cameraY + 10f, "the camera follows the player up");
		Assert.Equal(cameraY, CameraController.Instance.transform.position.y);
		Assert.True(pc.Physics.Collisions.below);
		Assert.Equal(groundY, pc.PlayerPosition.y);
		Assert.InRange(Math.Abs(pc.Follower.transform.position.x - pc.PlayerPosition.x), 0f, 80f);
		World.NoExceptions(host);
	}
}
