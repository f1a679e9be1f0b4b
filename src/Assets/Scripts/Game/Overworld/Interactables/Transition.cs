/*
 * Moves the player between adjacent maps when they touch a door placed on a map edge.
 * PlayerContact works out which neighbouring map cell lies past the door and finds the map of the
 * same indoor state that contains it. It then starts the scene change and stores the player's
 * offset along the door as a fraction. After the new scene loads, AppearAfterSceneChange on the
 * matching door turns that fraction back into a position. It then sets velocity for the entry
 * direction and corrects ground or wall overlap. GetDoorDirection derives the door's side from its
 * tile position within a 30×20-tile map cell.
 */
using UnityEngine;

public class Transition : Interactable
{
	public bool Invisible;

	public override bool CanInteract() { return false; }

	/// <summary>
	/// Each door registers itself in GameController.Transitions when it wakes.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (GameController.Instance != null)
		{
			GameController.Instance.Transitions.Add(this);
		}
	}

	public override void PlayerContact()
	{
		base.PlayerContact();

		if(!Disabled && GameStateManager.Instance.IsExploring()) {
			int xPositionChange = 0;
			Vector2 oldMap = PlayerController.Instance.Minimap.CurrentEntry.Position;
			OverlayController.Instance.StartFadeOut(Color.black, 0.2f);
			Vector2 pos = transform.position;
			// A map cell is 480×320 units, which is 30×20 tiles of 16. The door's cell within the
			// scene is added to the current map's cell position, then shifted one cell past the
			// door below.
			Vector2 newMapPos = new Vector2((int)(transform.position.x / 480), (int)(transform.position.y / 320)) + oldMap;
			// The door position is converted to coordinates relative to the whole world by adding
			// the current map's cell offset.
			pos += new Vector2(oldMap.x * 30 * 16, oldMap.y * 20 * 16);

			EDirection doorDir = GetDoorDirection();
			switch (doorDir)
			{
				case EDirection.Right:
					newMapPos.x += 1;
					xPositionChange = 1;
					break;
				case EDirection.Left:
					newMapPos.x -= 1;
					xPositionChange = -1;
					break;
				case EDirection.Top:
					newMapPos.y += 1;
					break;
				case EDirection.Bottom:
					newMapPos.y -= 1;
					break;
			}
			foreach (MapData data in GameController.Instance.WorldData.Maps)
			{
				// Only a map with the same indoor flag as the current one can be the destination,
				// and the first match wins.
				if (data.IsIndoor == PlayerController.Instance.Minimap.CurrentEntry.MapData.IsIndoor && data.Contains(newMapPos))
				{
					GameController.SceneChangeType changeType = Invisible ? GameController.SceneChangeType.HiddenTransition : GameController.SceneChangeType.Transition;
					GameController.Instance.StartSceneChange(data.SceneName, pos, changeType, 0.3f);
					UIController.Instance.ShowSavingSign();
					float realRelativeY;
					if (doorDir == EDirection.Left || doorDir == EDirection.Right)
					{
						// This is the player's offset from the door centre divided by the free
						// half-size. Example: a 64-high collider and a 32-high player give 32 − 16
						// = 16, so a player 8 units above centre stores 0.5.
						realRelativeY = (PlayerController.Instance.Physics.PhysObject.RealPosition.y - transform.position.y) / GetRelativeSizeY();
					}
					else
					{
						realRelativeY = GetRelativeSizeX() != 0 ? (PlayerController.Instance.Physics.PhysObject.RealPosition.x - transform.position.x) / GetRelativeSizeX() : 0f;

					}

					PlayerController.Instance.TransitionDirection = doorDir;
					PlayerController.Instance.ForceMovementDirection = xPositionChange;
					PlayerController.Instance.IsForceMovement = true;
					PlayerController.Instance.StartTransition(realRelativeY);
					UIController.Instance.AreaTitle.Hide();
					break;
				}
			}
		}
	}

    /// <summary>
    /// This is half the door collider's size minus half the player's untrimmed sprite size, the
    /// range the player's centre can move within the door.
    /// </summary>
    protected float GetRelativeSizeY()
    {
		return GetComponent<BoxCollider2D>().size.y / 2f - PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f;
    }

    protected float GetRelativeSizeX()
    {
		return GetComponent<BoxCollider2D>().size.x / 2f - PlayerController.Instance.Sprite.GetUntrimmedBounds().size.x / 2f;
    }

	public void AppearAfterSceneChange()
	{
		OverlayController.Instance.StartFadeIn(Color.black, 0.2f);
		Vector3 playerPosition = transform.position;
		playerPosition.z = 0;
		EDirection directionFromScene = PlayerController.Instance.TransitionDirection;

		// Horizontal entries place the player one tile further in their facing direction, and keep
		// them level if they were on the ground.
		if (directionFromScene == EDirection.Left || directionFromScene == EDirection.Right)
		{
			playerPosition.y += GetRelativeSizeY() * PlayerController.Instance.RelativeTransitionPosition;
			playerPosition.x += PlayerController.Instance.Direction * 16;

			if (PlayerController.Instance.WasGroundedBeforeTransition)
			{
				PlayerController.Instance.Physics.Velocity = new Vector2(PlayerController.Instance.Physics.Velocity.x, 0);
			}
		}
		else if (directionFromScene == EDirection.Top) // From the bottom
		{
			playerPosition.x += GetRelativeSizeX() * PlayerController.Instance.RelativeTransitionPosition;
			if (PlayerController.Instance.Physics.IsSwimming)
			{
				playerPosition.y += 32;
			}
			else
			{
				// Coming up through a bottom door, the player gets an upward velocity of 350
				// unless swimming, in which case they are moved up 32 instead.
				PlayerController.Instance.Physics.Velocity = new Vector2(PlayerController.Instance.Physics.Velocity.x, 350);
			}
		}
		else // From the top
		{
			playerPosition.x += GetRelativeSizeX() * PlayerController.Instance.RelativeTransitionPosition;

			if (PlayerController.Instance.Physics.IsSwimming)
			{
				playerPosition.y -= 32;
			}
		}
		PlayerController.Instance.Physics.SetPlayerPosition(playerPosition);
		// Entering through a door on the top edge spends the double jump.
		if (GetDoorDirection() == EDirection.Top)
		{
			PlayerController.Instance.Physics.DidDoubleJump = true;
		}
		CameraController.Instance.AssignMap();
		CameraController.Instance.FocusPlayer();

		// The arrival door is disabled so the player standing in it does not trigger it at once
		// and go straight back.
		Disabled = true;
		if (directionFromScene == EDirection.Left || directionFromScene == EDirection.Right)
		{
			if (PlayerController.Instance.WasGroundedBeforeTransition)
			{
				PlayerController.Instance.Physics.SetPlayerOnGround(playerPosition);
				// For each collider overlapping a 16×16 box at the door, the player is snapped to
				// the ground again if that collider or its parent holds an Obstacle that fails
				// ValidateObstacle.
				foreach (var collider in Physics2D.OverlapBoxAll(transform.position, new Vector2(16, 16), 0, PlayerController.Instance.Physics.PhysObject.CollisionMask))
				{
					if (collider.GetComponent<Obstacle>() != null && !collider.GetComponent<Obstacle>().ValidateObstacle())
					{
						PlayerController.Instance.Physics.SetPlayerOnGround(playerPosition);
					}
					if (collider.transform.parent != null && collider.transform.parent.GetComponent<Obstacle>() != null && !collider.transform.parent.GetComponent<Obstacle>().ValidateObstacle())
					{
						PlayerController.Instance.Physics.SetPlayerOnGround(playerPosition);
					}
				}
			}
		}
		else
		{
			// After a vertical entry, the player is pushed out of walls on both sides.
			CheckForSidewallCollision(playerPosition, Vector3.right);
			CheckForSidewallCollision(playerPosition, Vector3.left);
		}
	}

	/// <summary>
	/// Probes three heights, 16 below, level and 16 above, and keeps the wall hit deepest inside
	/// the player's edge. Example: facing right at x 100 with a 20-wide collider, the edge is 110.
	/// A hit at 106 shifts the player left by 4, to 96.
	/// </summary>
	private void CheckForSidewallCollision(Vector3 pos, Vector3 direction)
	{
		var side = direction.x > 0 ? pos.x + PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2f : pos.x - PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2f;
		var dirSide = side;
		bool hitWall = false;
		for (var i = -1; i < 2; i++)
		{
			var hit = Utils.CheckForSideWall(pos + Vector3.up * 16 * i, direction);
			if (hit.collider != null)
			{
				if (direction.x > 0 && hit.point.x < dirSide || direction.x < 0 && hit.point.x > dirSide)
				{
					hitWall = true;
					dirSide = hit.point.x;
				}
			}
		}
		if (hitWall)
		{
			PlayerController.Instance.Physics.SetPlayerPosition(pos + Vector3.left * (side - dirSide));
		}
	}

	public EDirection GetDoorDirection()
	{
		Vector2 pos;
		// The door's tile coordinates are checked in order: column 0 is Left, row 0 is Bottom, and
		// the last column of a 30-wide cell (29, 59, …) is Right. Any other position counts as
		// Top. Example: x 29 gives (int)(29/30) = 0, and (0+1) × 30 − 1 = 29, so the door is
		// Right.
		pos.x = Mathf.RoundToInt(transform.position.x / 16f);
		pos.y = Mathf.RoundToInt(transform.position.y / 16f);
		if (pos.x == 0)
		{
			return EDirection.Left;
		}
		if (pos.y == 0)
		{
			return EDirection.Bottom;
		}
		if(pos.x == ((int)(pos.x / 30) + 1) * 30 - 1){
			return EDirection.Right;
		}
		return EDirection.Top;
	}
}
