/*
 * A passage between indoor and outdoor maps. Interacting while exploring fades to black and turns
 * the door's position into world coordinates and a room cell. It then changes scene to the first
 * world map that contains that cell and whose indoor flag differs from the current map's. After
 * the scene change, AppearAfterSceneChange fades back in, sets the player on the ground at the
 * door and refocuses the camera.
 */
using UnityEngine;

public class DoorTransition : Interactable
{
	public bool Invisible;
	public bool ForceEnterSign;

	protected override void Awake()
	{
		base.Awake();

		if (GameController.Instance != null)
		{
			GameController.Instance.DoorTransitions.Add(this);
		}
	}

	public override string GetInteractTitle()
	{
		// Outdoor maps, or a forced sign, read Enter; indoor maps read Leave.
		if (!PlayerController.Instance.Minimap.CurrentEntry.MapData.IsIndoor || ForceEnterSign)
		{
			return Utils.LOCA("Enter", ELoca.UI);
		}
		else
		{
			return Utils.LOCA("Leave", ELoca.UI);
		}
	}

	public override void Interact()
	{
		base.Interact();

		if (!Disabled)
		{
			if (GameStateManager.Instance.IsExploring())
			{
				Vector2 currentMap = PlayerController.Instance.Minimap.CurrentEntry.Position;
				OverlayController.Instance.StartFadeOut(Color.black, 0.2f);
				Vector2 destination = transform.position;
				// Rooms are 30x20 tiles of 16 units, i.e. 480x320. E.g. a door at (500,100) in the
				// map cell (2,1) gives destination (1460,420) and room cell (1,0)+(2,1) = (3,1).
				destination += new Vector2(currentMap.x * 30f * 16f, currentMap.y * 20f * 16f);
				Vector2 newRoomPos = new Vector2((int)(transform.position.x / 480), (int)(transform.position.y / 320)) + currentMap;
				foreach (MapData map in GameController.Instance.WorldData.Maps)
				{
					if (map.Contains(newRoomPos))
					{
						// Also make sure both transitions don't end up at the same type of map!
						if (map.IsIndoor != PlayerController.Instance.Minimap.CurrentEntry.MapData.IsIndoor)
						{
							GameController.Instance.StartSceneChange(map.SceneName, destination, GameController.SceneChangeType.DoorTransition, 0.3f);
							UIController.Instance.ShowSavingSign();
							PlayerController.Instance.Follower.CancelExploreAction();
							UIController.Instance.AreaTitle.Hide();

							return;
						}
					}
				}
			}
		}
	}

	public void AppearAfterSceneChange()
	{
		OverlayController.Instance.StartFadeIn(Color.black, 0.2f);

		Vector3 correctPosition = transform.position;
		// Depth is zeroed so the player is placed on the plane at z 0.
		correctPosition.z = 0;

		PlayerController.Instance.Physics.SetPlayerOnGround(correctPosition);

		CameraController.Instance.AssignMap();
		CameraController.Instance.FocusPlayer();
	}
}
