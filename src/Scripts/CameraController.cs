/*
 * Relights the tile map's colour channel every frame for a dark room. It blackens the tile window
 * around the camera and resets light-affected objects, then brightens tiles and objects around
 * three kinds of source: enemies whose explore action has a light ability, lit torches, and the
 * player's follower. Last it rebuilds the map. Each source goes through LightenArea, which uses
 * GetIntensity for distance falloff and keeps the brighter of the old and new value per channel,
 * so overlapping lights combine by maximum rather than by sum. Tile coordinates are world
 * positions divided by 16.
 */
using UnityEngine;

public class DarkRoomLightManager : MonoBehaviour
{
	public Color LightColor;
	public float TorchMaxDistance = 12.0f;
	public float TorchMinDistance = 2.0f;

	/// <summary>
	/// The window reaches from 16 tiles left to 18 tiles right and 10 tiles below to 10 above the
	/// camera's tile, clamped to the map; e.g. a camera x of 800 is tile 50, giving x tiles 34
	/// through 68.
	/// </summary>
	protected int StartTileX { get { return Mathf.Max(0, (int)(CameraController.Instance.CurrentPos.x / 16.0f) - 16); } }
	protected int StartTileY { get { return Mathf.Max(0, (int)(CameraController.Instance.CurrentPos.y / 16.0f) - 10); } }
	protected int EndTileX { get { return Mathf.Min(CameraController.Instance.Map.width, (int)(CameraController.Instance.CurrentPos.x / 16.0f) + 18); } }
	protected int EndTileY { get { return Mathf.Min(CameraController.Instance.Map.height, (int)(CameraController.Instance.CurrentPos.y / 16.0f) + 10); } }

	void Update()
	{
		// We need to wait till first update since the GameController wasn't created yet!
		if (GameController.Instance == null)
			return;

		tk2dTileMap map = CameraController.Instance.Map;

		map.ColorChannel.Clear(Color.black);

		// Every tile in the window starts black, so only the lights added below brighten it.
		for (int x = StartTileX; x <= EndTileX; x++)
		{
			for (int y = StartTileY; y <= EndTileY; y++)
			{
				map.ColorChannel.SetColor(x, y, Color.black);
			}
		}

		// Objects flagged PauseDuringCombat keep their colour while combat lasts; all others are
		// reset to black before the lights are applied.
		foreach (LightAffectedObject obj in GameController.Instance.LightAffectedObjects)
		{
			if (!obj.PauseDuringCombat || !GameStateManager.Instance.IsCombat())
			{
				obj.AffectedColor = Color.black;
				obj.UpdateColor(Color.black);
			}
		}

		foreach (Monster monster in GameController.Instance.EnemiesSpawned)
		{
			LightAbility ability = monster.ExploreAction.GetComponent<LightAbility>();
			if (ability != null && ability.ApplyForEnemies)
			{
				LightenArea(monster.transform.position, ability.TotalRadius, ability.FalloffRadius, 1.0f, LightColor * ability.Color, ability.OnlyApplyOnDarkAreas);
			}
		}

		foreach (Torch torch in GameController.Instance.Torches)
		{
			if (torch.IsEnkindled)
			{
				// While EnkindlingTime is positive the torch shines at 1 - EnkindlingTime, e.g.
				// 0.25 gives 0.75; otherwise it shines at full strength.
				LightenArea(torch.transform.position, TorchMaxDistance, TorchMinDistance, torch.EnkindlingTime > 0.0f ? 1.0f - torch.EnkindlingTime : 1.0f, LightColor, false);
			}
		}

		LightAbility playerAbility = PlayerController.Instance.Follower.Monster.ExploreAction.GetComponent<LightAbility>();
		if (playerAbility != null)
		{
			LightenArea(PlayerController.Instance.Follower.transform.position, playerAbility.TotalRadius, playerAbility.FalloffRadius, 1.0f, LightColor * playerAbility.Color, playerAbility.OnlyApplyOnDarkAreas);
		}

		// The map is rebuilt once, after all colour changes, so they appear together.
		map.Build();
	}

	/// <summary>
	/// Scans a square of floor(2 * totalRadius) + 1 tiles per side, starting from the tile at the
	/// source minus the radius; e.g. a radius of 3 gives 7x7 tiles. It then lights the affected
	/// objects with the same falloff.
	/// </summary>
	void LightenArea(Vector3 position, float totalRadius, float falloffRadius, float sourceIntensity, Color lightColor, bool onlyApplyToDark)
	{
		tk2dTileMap map = CameraController.Instance.Map;

		int diameter = Mathf.FloorToInt(totalRadius * 2.0f) + 1;
		for (int x = 0; x < diameter; x++)
		{
			for (int y = 0; y < diameter; y++)
			{
				Vector3 tilePos = new Vector3((int)(position.x / 16.0f - totalRadius) + x, (int)(position.y / 16.0f - totalRadius) + y, 0);

				// Ignore out-of-bounds tiles
				if (tilePos.x < StartTileX || tilePos.y < StartTileY || tilePos.x > EndTileX || tilePos.y > EndTileY)
					continue;

				// Distance runs from the tile's integer coordinate to the source, both in tile
				// units.
				float distance = Vector2.Distance(tilePos, position / 16.0f);

				float intensity = GetIntensity(distance, falloffRadius, totalRadius, sourceIntensity);

				// Check current color
				Color currentColor = map.ColorChannel.GetColor((int)tilePos.x, (int)tilePos.y);
				// Intensity is capped by how far each channel sits below 0.5, doubled. E.g. a red
				// of 0.3 caps it at 0.4, and any channel at 0.5 or more gives 0, leaving the tile
				// unchanged.
				if (onlyApplyToDark)
				{
					// If the current color would only let the source light come through, don't over-write it.
					intensity = Mathf.Clamp01(Mathf.Min(
						intensity,
						(0.5f - currentColor.r) * 2.0f,
						(0.5f - currentColor.g) * 2.0f,
						(0.5f - currentColor.b) * 2.0f));
				}

				// Per-channel maximum: a weaker light never darkens a tile that is already
				// brighter. The three-argument Color sets alpha to 1.
				currentColor = new Color(
						Mathf.Max(currentColor.r, lightColor.r * intensity),
						Mathf.Max(currentColor.g, lightColor.g * intensity),
						Mathf.Max(currentColor.b, lightColor.b * intensity));

				map.ColorChannel.SetColor((int)tilePos.x, (int)tilePos.y, currentColor);
			}
		}

		foreach (LightAffectedObject obj in GameController.Instance.LightAffectedObjects)
		{
			// Objects can only be lit when combat is finished
			if (!obj.PauseDuringCombat || !GameStateManager.Instance.IsCombat())
			{
				// Both positions are divided by 16, so the distance is in tiles, like the tile
				// pass above.
				float distance = Vector2.Distance(position / 16.0f, obj.transform.position / 16.0f);

				float intensity = GetIntensity(distance, falloffRadius, totalRadius, sourceIntensity);

				if (onlyApplyToDark)
				{
					// If the current color would only let the source light come through, don't over-write it.
					intensity = Mathf.Clamp01(Mathf.Min(
						intensity,
						(0.5f - obj.AffectedColor.r) * 2.0f,
						(0.5f - obj.AffectedColor.g) * 2.0f,
						(0.5f - obj.AffectedColor.b) * 2.0f));
				}

				obj.UpdateColor(lightColor * intensity);
			}
		}
	}

	/// <summary>
	/// Gives full intensity inside falloffRadius and falls linearly to 0 at totalRadius, then
	/// scales by sourceIntensity. E.g. falloff 2, total 12, distance 7 gives 1 - 5/10 = 0.5. When
	/// falloffRadius is at least totalRadius, the linear branch is never reached, so its divisor is
	/// never zero.
	/// </summary>
	float GetIntensity(float distance, float falloffRadius, float totalRadius, float sourceIntensity)
	{
		float intensity = 0.0f;
		if (distance < falloffRadius)
		{
			intensity = 1.0f;
		}
		else if (distance < totalRadius)
		{
			intensity = 1.0f - (distance - falloffRadius) / (totalRadius - falloffRadius);
		}
		return intensity * sourceIntensity;
	}
}
