using UnityEngine;

namespace Host
{
	/// <summary>"KeeperStronghold_CenterStairwell", the test area: one screen (480 x 320, one minimap cell) with a floor and two
	/// walls on the ground layer, the map settings (spawn point on the left), an empty tile map, a wild monster encounter
	/// on the right, a Tree of Evolution on the far left and a teleporter on the far right (where crystal shards bring you).</summary>
	public static class TestAreaScene
	{
		public static readonly Vector3 Spawn = new Vector3(80f, 64f, 0f);
		public static readonly Vector3 EncounterPosition = new Vector3(300f, 40f, 0f);
		public static readonly Vector3 TreePosition = new Vector3(40f, 48f, 0f);
		public static readonly Vector3 TeleporterPosition = new Vector3(400f, 48f, 0f);

		public static void Build(Content content)
		{
			GameObject settings = Blueprint.Build("MapSettings", typeof(MapSettings));
			settings.tag = "MapSettings";
			settings.transform.position = Spawn;
			var mapSettings = settings.GetComponent<MapSettings>();
			mapSettings.MapData = content.TestAreaMap;
			mapSettings.WorldData = GameController.Instance != null ? GameController.Instance.WorldData : null;

			GameObject tilemap = Blueprint.Build("Tilemap", typeof(tk2dTileMap));
			tilemap.tag = "Tilemap";
			var map = tilemap.GetComponent<tk2dTileMap>();
			map.width = 30;
			map.height = 20;
			map.SpriteCollectionInst = Art.Collection;

			Block("Floor", new Vector2(240f, 16f), new Vector2(480f, 32f));
			Block("WallLeft", new Vector2(-8f, 160f), new Vector2(16f, 320f));
			Block("WallRight", new Vector2(488f, 160f), new Vector2(16f, 320f));

			GameObject encounter = Blueprint.Build("MonsterEncounter", typeof(MonsterEncounter));
			encounter.transform.position = EncounterPosition;
			var monsterEncounter = encounter.GetComponent<MonsterEncounter>();
			monsterEncounter.ID = 1;
			monsterEncounter.EncounterType = EEncounterType.Normal;
			monsterEncounter.AutoStart = true;
			monsterEncounter.PredefinedMonsters = new MonsterEncounter.EncounterConfig { level = 5, weight = 1f, Monster = new[] { content.Monsters[0], content.Monsters[1] } };

			GameObject tree = Blueprint.Build("TreeOfEvolution", typeof(TreeOfEvolution), typeof(BoxCollider2D));   // left of the spawn point
			tree.layer = MainScene.InteractLayer;
			tree.transform.position = TreePosition;
			tree.GetComponent<BoxCollider2D>().size = new Vector2(16f, 32f);

			GameObject teleporter = Blueprint.Build("Teleporter", typeof(GameController).Assembly.GetType("Teleporter"), typeof(BoxCollider2D));
			teleporter.tag = "Teleporter";
			teleporter.layer = MainScene.InteractLayer;
			teleporter.transform.position = TeleporterPosition;
			teleporter.GetComponent<BoxCollider2D>().size = new Vector2(16f, 32f);
		}

		static void Block(string name, Vector2 center, Vector2 size)
		{
			GameObject go = Blueprint.Build(name, typeof(BoxCollider2D));
			go.layer = MainScene.GroundLayer;
			go.transform.position = center;
			go.GetComponent<BoxCollider2D>().size = size;
		}
	}
}
