/*
 * Handles a wall of tile sprites that fades out child by child when destroyed. It can also be
 * linked to an obstacle in another map area, so that clearing either one removes both.
 */
using UnityEngine;

public class ObstacleTileWall : Obstacle
{
	public AudioClip SFXDestroy;

	public int connectedObstacleId = -1;

	public string ConnectedObstacleArea;

	public override void DestroyObstacle(AttackAbility attack)
	{
		foreach (Transform item in base.transform)
		{
			Color color = item.GetComponent<tk2dBaseSprite>().color;
			// Each child's alpha fades to 0 over 0.5 s, starting after a 0.25 s delay, while
			// keeping its colour.
			ColorTween.StartTween(item.gameObject, color, new Color(color.r, color.g, color.b, 0f), 0.5f, ColorTween.Type.Linear, 0.25f);
		}
		base.DestroyObstacle(attack);
		SFXController.Instance.PlaySFX(SFXDestroy, 1f, 1f);
	}

	public override bool ValidateObstacle()
	{
		// A connectedObstacleId of -1, or any negative value, turns the link off. Otherwise the
		// wall is also removed if the linked obstacle in ConnectedObstacleArea has been activated.
		if (connectedObstacleId >= 0)
		{
			MinimapEntry mapEntry = PlayerController.Instance.Minimap.GetMapEntry(ConnectedObstacleArea);
			if (mapEntry != null && mapEntry.IsInteractableActivated(connectedObstacleId))
			{
				Object.Destroy(base.gameObject);
				return false;
			}
		}
		return base.ValidateObstacle();
	}
}
