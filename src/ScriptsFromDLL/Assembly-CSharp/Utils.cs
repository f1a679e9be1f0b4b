/*
 * Static helpers shared across the game: localization lookups, UI layout and mouse hit-testing in
 * a fixed 480×270 reference space, tile and raycast wall checks, ranked-rating arithmetic, chat
 * filtering and a few small math and vector helpers. Localization starts at LocalizeString, which
 * normalizes a key with StandardizeString, looks it up in the GameController's WorldData and falls
 * back to the input text. Mouse helpers share CalculateRelativeMousePos, which maps screen pixels
 * into the reference space that menu item positions are also shifted into. The rating helpers
 * chain together: GetUpdatedRatingSub1200 uses GetLeaderboardDivision, GetRatingStarsCount and
 * GetRating. The two static caches, filterList and CultureInfos, are filled lazily on first use.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Utils
{
	private const float kReferenceWidth = 480f;

	private const float kReferenceHeight = 270f;

	private const float kReferenceAspectRatio = 1.77777779f;

	/// <summary>
	/// Lines of the filter text asset, split on '\n' with '\r' removed; null until the first
	/// FilterString call fills it.
	/// </summary>
	private static string[] filterList;

	/// <summary>
	/// Language-to-culture map built on the first GetCultureInfo call.
	/// </summary>
	private static Dictionary<ELanguage, CultureInfo> CultureInfos;

	/// <summary>
	/// The category argument is not used; this always localizes with the asian font allowed.
	/// </summary>
	public static string LOCA(string input, ELoca category = ELoca.UI)
	{
		return Utils.LocalizeString(input, true);
	}

	public static string LocalizeString(this string input, bool asianFont = true)
	{
		return Utils.LocalizeString(input, input, asianFont);
	}

	/// <summary>
	/// Returns input unchanged when there is no GameController, no entry for the key, or an empty
	/// translation. When asianFont is false, Chinese and Japanese fall back to the English string.
	/// </summary>
	public static string LocalizeString(string input, string key, bool asianFont = true)
	{
		string result;
		if (GameController.Instance == null)
		{
			result = input;
		}
		else
		{
			// Remove(IndexOf) cuts the key from the first " (Female)" to the end, so anything
			// after the marker is dropped too. The spaced form is tried first so that no trailing
			// space is left behind.
			if (key.Contains(" (Female)"))
			{
				key = key.Remove(key.IndexOf(" (Female)"));
			}
			else if (key.Contains("(Female)"))
			{
				key = key.Remove(key.IndexOf("(Female)"));
			}
			LocaDataEntry localeData = GameController.Instance.WorldData.GetLocaData(Utils.StandardizeString(key));
			if (localeData != null)
			{
				ELanguage eLanguage = OptionsManager.Instance.GetLanguage();
				if (eLanguage == ELanguage.Chinese || eLanguage == ELanguage.Japanese)
				{
					if (!asianFont)
					{
						eLanguage = ELanguage.English;
					}
				}
				string stringByLanguage = localeData.GetStringByLanguage(eLanguage);
				if (stringByLanguage == string.Empty)
				{
					result = input;
				}
				else
				{
					result = stringByLanguage;
				}
			}
			else
			{
				result = input;
			}
		}
		return result;
	}

	/// <summary>
	/// Has no fallback when GameController.Instance is missing. It is true only if an entry exists
	/// and its string for the given language is non-empty.
	/// </summary>
	public static bool CanLocalizeString(string key, ELanguage language)
	{
		LocaDataEntry localeData = GameController.Instance.WorldData.GetLocaData(Utils.StandardizeString(key));
		return localeData != null && localeData.GetStringByLanguage(language) != string.Empty;
	}

	/// <summary>
	/// Turns every '\r' into '\n' and then trims all trailing newlines. For example, "Hi\r\n"
	/// becomes "Hi\n\n" and then "Hi", while an inner "\r\n" stays as "\n\n".
	/// </summary>
	public static string StandardizeString(string input)
	{
		input = input.Replace('\r', '\n');
		int trailingNewlines = 0;
		while (trailingNewlines < input.Length && input[input.Length - trailingNewlines - 1] == '\n')
		{
			trailingNewlines++;
		}
		if (trailingNewlines > 0)
		{
			input = input.Substring(0, input.Length - trailingNewlines);
		}
		return input;
	}

	public static Vector3 VectorChangeX(this Vector3 vec, float newX)
	{
		vec.x = newX;
		return vec;
	}

	public static Vector3 VectorChangeY(this Vector3 vec, float newY)
	{
		vec.y = newY;
		return vec;
	}

	public static Vector3 VectorChangeZ(this Vector3 vec, float newZ)
	{
		vec.z = newZ;
		return vec;
	}

	public static Color ColorChangeAlpha(this Color col, float alpha)
	{
		col.a = alpha;
		return col;
	}

	/// <summary>
	/// Adds the newline only when original is non-empty: ("", "A") gives "A" and ("A", "B") gives
	/// "A\nB".
	/// </summary>
	public static string AddNewLine(string original, string newText)
	{
		if (original != string.Empty)
		{
			original += "\n";
		}
		original += newText;
		return original;
	}

	/// <summary>
	/// Maps a 0..1 progress through an easing curve; at 0.5 Accelerated gives 0.25 and Decelerated
	/// gives 0.75. Any other movement type returns percent unchanged.
	/// </summary>
	public static float InterpolateMovement(float percent, EMovementType movementType)
	{
		float result = percent;
		switch (movementType)
		{
		case EMovementType.Linear:
			result = percent;
			break;
		case EMovementType.Accelerated:
			result = percent * percent;
			break;
		case EMovementType.Decelerated:
			result = 1f - Mathf.Pow(1f - percent, 2f);
			break;
		}
		return result;
	}

	/// <summary>
	/// Sets a normalized clip window 8 units tall, and 30 wide when the sprite is wider than 30,
	/// otherwise full width. The window is centered on the sprite and shifted by portraitOffset.
	/// For a 48×40 sprite, y = (16 + offset.y) / 40, height = 0.2, x = (9 + offset.x) / 48 and
	/// width = 0.625.
	/// </summary>
	public static void SetPortraitRect(tk2dClippedSprite sprite, Vector2 portraitOffset, float direction)
	{
		float clipHeight = 8f;
		float clipWidth = 30f;
		Bounds untrimmedBounds = sprite.GetUntrimmedBounds();
		Rect rect = default(Rect);
		// The int cast truncates (size − clip) before the integer halving, so 41 − 8 = 33 gives
		// 16.
		rect.y = ((int)(untrimmedBounds.size.y - clipHeight) / 2 + portraitOffset.y) / untrimmedBounds.size.y;
		rect.height = clipHeight / untrimmedBounds.size.y;
		if (untrimmedBounds.size.x > clipWidth)
		{
			rect.x = ((int)(untrimmedBounds.size.x - clipWidth) / 2 + portraitOffset.x) / untrimmedBounds.size.x;
			rect.width = clipWidth / untrimmedBounds.size.x;
		}
		else
		{
			rect.x = 0f;
			rect.width = 1f;
		}
		sprite.ClipRect = rect;
		// The x offset is mirrored by direction, and size.y % 2 adds one unit for odd-height
		// sprites. A negative direction also flips the sprite.
		sprite.transform.localPosition = new Vector3(-portraitOffset.x * direction, -portraitOffset.y + untrimmedBounds.size.y % 2f, -0.2f);
		sprite.FlipX = (direction < 0f);
	}

	public static bool IsPrefab(GameObject go)
	{
		// A prefab asset is not part of a loaded scene, so its scene name is null.
		return go.scene.name == null;
	}

	/// <summary>
	/// Pads the background by 12×33 around the list. When the list shows fewer items than
	/// MaxItemsPerList, the root moves down by half an expanded item height (rounded) per missing
	/// item. The header is then fitted to the background width minus 6 and placed 2 units above
	/// half the list height.
	/// </summary>
	public static void AdjustSizeToMenu(MenuList menuList, tk2dSlicedSprite background, tk2dTiledSprite header)
	{
		background.dimensions = menuList.CurrentSize + new Vector2(12f, 33f);
		menuList.RootElement.transform.localPosition = new Vector3(0f, -10f, -0.1f) + Vector3.down * (float)Mathf.Max(menuList.MaxItemsPerList - menuList.DisplayableItemCount, 0) * (float)Mathf.RoundToInt(menuList.MenuItemPrefab.GetComponent<MenuListItem>().ExpandedItemSize.y / 2f);
		header.dimensions = new Vector2(background.dimensions.x - 6f, header.dimensions.y);
		header.transform.localPosition = Utils.VectorChangeY(header.transform.localPosition, (float)Mathf.RoundToInt(menuList.CurrentSize.y / 2f) + 2f);
	}

	/// <summary>
	/// Scans every GameObject and returns WorldData from the first object found with a MapSettings,
	/// GameController or ScriptedScene, checked in that order on each object. Across objects, the
	/// FindObjectsOfType result order decides which one wins. Returns null when none is found.
	/// </summary>
	public static WorldData GetWorldData()
	{
		UnityEngine.Object[] array = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = (GameObject)array[i];
			if (gameObject.GetComponent<MapSettings>() != null)
			{
				return gameObject.GetComponent<MapSettings>().WorldData;
			}
			if (gameObject.GetComponent<GameController>() != null)
			{
				return gameObject.GetComponent<GameController>().WorldData;
			}
			if (gameObject.GetComponent<ScriptedScene>() != null)
			{
				return gameObject.GetComponent<ScriptedScene>().WorldData;
			}
		}
		return null;
	}

	public static MapSettings GetMapSettings()
	{
		UnityEngine.Object[] array = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = (GameObject)array[i];
			if (gameObject.GetComponent<MapSettings>() != null)
			{
				return gameObject.GetComponent<MapSettings>();
			}
		}
		return null;
	}

	/// <summary>
	/// The ray starts upOffset above the position and points down. A point already slightly inside
	/// the ground still hits its top surface. It uses the player's collision mask.
	/// </summary>
	public static RaycastHit2D CheckForGround(Vector3 position, float upOffset = 16f, float distance = 256f)
	{
		return Physics2D.Raycast(position + Vector3.up * upOffset, Vector2.down, distance, PlayerController.Instance.Physics.CollisionMask);
	}

	public static RaycastHit2D CheckForGround(LayerMask layerMask, Vector3 position, float upOffset, float distance = 256f)
	{
		return Physics2D.Raycast(position + Vector3.up * upOffset, Vector2.down, distance, layerMask);
	}

	/// <summary>
	/// Casts a fixed 32-unit ray along direction against the player's collision mask.
	/// </summary>
	public static RaycastHit2D CheckForSideWall(Vector3 position, Vector3 direction)
	{
		return Physics2D.Raycast(position, direction, 32f, PlayerController.Instance.Physics.CollisionMask);
	}

	/// <summary>
	/// Returns a localized label, or an empty string for stats not listed.
	/// </summary>
	public static string GetStatName(EStat stat)
	{
		string result;
		switch (stat)
		{
		case EStat.Attack:
			result = Utils.LOCA("Attack", ELoca.UI);
			break;
		case EStat.Magic:
			result = Utils.LOCA("Magic", ELoca.UI);
			break;
		case EStat.Defense:
			result = Utils.LOCA("Defense", ELoca.UI);
			break;
		case EStat.Health:
			result = Utils.LOCA("Health", ELoca.UI);
			break;
		case EStat.Mana:
			result = Utils.LOCA("Mana", ELoca.UI);
			break;
		case EStat.CritChance:
			result = Utils.LOCA("Crit Chance", ELoca.UI);
			break;
		case EStat.CritDamage:
			result = Utils.LOCA("Crit Damage", ELoca.UI);
			break;
		case EStat.ManaRegen:
			result = Utils.LOCA("Mana Regeneration", ELoca.UI);
			break;
		default:
			result = string.Empty;
			break;
		}
		return result;
	}

	/// <summary>
	/// Unity places new objects in the active scene, so the level scene is made active for the
	/// Instantiate call. The previous active scene is restored afterwards, and that restore must
	/// follow the instantiation.
	/// </summary>
	public static GameObject InstantiateInLevel(GameObject prefab)
	{
		Scene activeScene = SceneManager.GetActiveScene();
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameController.Instance.CurrentSceneName));
		GameObject result = UnityEngine.Object.Instantiate<GameObject>(prefab);
		SceneManager.SetActiveScene(activeScene);
		return result;
	}

	/// <summary>
	/// A position counts as inside a wall if either camera map reports a solid tile there.
	/// </summary>
	public static bool IsInsideWall(this Vector3 position)
	{
		return Utils.IsInsideWall(CameraController.Instance.Map, position) || Utils.IsInsideWall(CameraController.Instance.Map2, position);
	}

	/// <summary>
	/// Reads the tile on the current minimap area's foreground layer. An id of −1 means no tile, so
	/// the answer is false. Box, Custom and Mesh colliders count as solid; any other collider type
	/// does not.
	/// </summary>
	public static bool IsInsideWall(tk2dTileMap map, Vector3 position)
	{
		if (map == null)
		{
			return false;
		}
		int tileIdAtPosition = map.GetTileIdAtPosition(position, PlayerController.Instance.Minimap.CurrentEntry.MapArea.ForegroundLayer);
		if (tileIdAtPosition == -1)
		{
			return false;
		}
		tk2dSpriteDefinition.ColliderType colliderType = map.SpriteCollectionInst.spriteDefinitions[tileIdAtPosition].colliderType;
		switch (colliderType)
		{
		case tk2dSpriteDefinition.ColliderType.Box:
		case tk2dSpriteDefinition.ColliderType.Custom:
			return true;
		}
		return colliderType == tk2dSpriteDefinition.ColliderType.Mesh;
	}

	/// <summary>
	/// Returns a point on the monster's bounding box edge in the given orientation. The box is
	/// enlarged by TargetArrowOffest and mirrored horizontally by Direction. The center is shifted
	/// by CenterOffset as a fraction of sprite size, rounded to whole units.
	/// </summary>
	public static Vector3 GetOrientationPosition(Monster monster, EOrientation ori)
	{
		Bounds untrimmedBounds = monster.Sprite.GetUntrimmedBounds();
		Vector3 extents = untrimmedBounds.extents;
		extents.x += (float)monster.TargetArrowOffest.x;
		extents.y += (float)monster.TargetArrowOffest.y;
		Vector2 orientationVector = GameDefines.OrientationToVector(ori);
		orientationVector.x *= (float)monster.Direction;
		Vector3 centerOffset = new Vector3((float)Mathf.RoundToInt(monster.Sprite.GetUntrimmedBounds().size.x * monster.CenterOffset.x), (float)Mathf.RoundToInt(monster.Sprite.GetUntrimmedBounds().size.y * monster.CenterOffset.y), 0f);
		return monster.transform.position + centerOffset + new Vector3(extents.x * orientationVector.x, extents.y * orientationVector.y, 0f);
	}

	/// <summary>
	/// Keeps the braces around each substituted value. "{i%}" is replaced with the value times 100,
	/// so "Deals {0%}" with 0.25 becomes "Deals {25%}".
	/// </summary>
	public static string Format(string baseString, params float[] placeholders)
	{
		for (int i = 0; i < placeholders.Length; i++)
		{
			baseString = baseString.Replace("{" + i + "}", "{" + placeholders[i] + "}");
			baseString = baseString.Replace("{" + i + "%}", "{" + placeholders[i] * 100f + "%}");
		}
		return baseString;
	}

	/// <summary>
	/// Same substitution as the float overload, without the percent form.
	/// </summary>
	public static string Format(string baseString, params string[] placeholders)
	{
		for (int i = 0; i < placeholders.Length; i++)
		{
			baseString = baseString.Replace("{" + i + "}", "{" + placeholders[i] + "}");
		}
		return baseString;
	}

	/// <summary>
	/// Shrinks the label's max width by 6 for two-digit quantities and by 10 for three or more
	/// digits.
	/// </summary>
	public static void AdjustInventoryText(MenuListItem menuItem, InventoryItem item)
	{
		TextFontAdjuster fontAdjuster = menuItem.Text.GetComponent<TextFontAdjuster>();
		if (fontAdjuster != null)
		{
			if (item.Quantity < 10)
			{
				fontAdjuster.CurrentMaxWidth = fontAdjuster.OriginalMaxWidth;
			}
			else if (item.Quantity < 100)
			{
				fontAdjuster.CurrentMaxWidth = fontAdjuster.OriginalMaxWidth - 6;
			}
			else
			{
				fontAdjuster.CurrentMaxWidth = fontAdjuster.OriginalMaxWidth - 10;
			}
		}
	}

	/// <summary>
	/// Sliced and tiled sprites report their set dimensions; other sprites use their untrimmed
	/// bounds.
	/// </summary>
	public static Vector2 GetSpriteBounds(tk2dBaseSprite sprite)
	{
		if (sprite is tk2dSlicedSprite)
		{
			return ((tk2dSlicedSprite)sprite).dimensions;
		}
		if (sprite is tk2dTiledSprite)
		{
			return ((tk2dTiledSprite)sprite).dimensions;
		}
		return sprite.GetUntrimmedBounds().size;
	}

	/// <summary>
	/// Returns the first selectable item whose rectangle contains the mouse, or null. Expanded
	/// items use their bounding sprite's size, others use ShrinkedItemSize. Positions are made
	/// camera-relative, then shifted by half the reference size (240, 135) so the origin sits at
	/// the bottom-left, matching CalculateRelativeMousePos.
	/// </summary>
	public static MenuListItem GetHoveredMenuItem(MenuList menuList)
	{
		Vector2 mousePos = Utils.CalculateRelativeMousePos();
		for (int i = 0; i < menuList.ActiveListCount; i++)
		{
			for (int j = 0; j < menuList.Lists[i].Count; j++)
			{
				MenuListItem menuListItem = menuList.Lists[i][j];
				if (menuListItem.IsSelectable)
				{
					Vector2 itemSize = menuListItem.IsExpanded ? Utils.GetSpriteBounds(menuListItem.GetBoundingSprite()) : menuListItem.ShrinkedItemSize;
					Vector2 itemPosition = menuListItem.GetTargetPosition() - CameraController.Instance.transform.position + new Vector3(240f, 135f, 0f);
					Rect rect = new Rect(new Vector2(itemPosition.x, itemPosition.y) - itemSize / 2f, itemSize);
					if (rect.Contains(mousePos))
					{
						return menuListItem;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Subtracts the origin margin on both sides and scales the remaining area to 480×270. On a
	/// 1920×1080 screen with no margin, a mouse at (960, 540) maps to (240, 135).
	/// </summary>
	public static Vector2 CalculateRelativeMousePos()
	{
		Vector2 mouseScreenPos = Input.mousePosition;
		Vector2 screenSpaceRelativeOrigin = CameraController.Instance.GetScreenSpaceRelativeOrigin();
		float usableScreenWidth = (float)Screen.width - screenSpaceRelativeOrigin.x * 2f;
		float usableScreenHeight = (float)Screen.height - screenSpaceRelativeOrigin.y * 2f;
		float x = (mouseScreenPos.x - screenSpaceRelativeOrigin.x) * (480f / usableScreenWidth);
		float y = (mouseScreenPos.y - screenSpaceRelativeOrigin.y) * (270f / usableScreenHeight);
		return new Vector2(x, y);
	}

	/// <summary>
	/// Uses the same mapping as GetHoveredMenuItem, with size centered on position.
	/// </summary>
	public static bool IsMouseInside(Vector3 position, Vector2 size)
	{
		Vector2 mousePos = Utils.CalculateRelativeMousePos();
		Vector2 relativePosition = position - CameraController.Instance.transform.position + new Vector3(240f, 135f, 0f);
		Rect rect = new Rect(new Vector2(relativePosition.x, relativePosition.y) - size / 2f, size);
		return rect.Contains(mousePos);
	}

	/// <summary>
	/// Refreshes localization first so the asian-font object's active state matches the current
	/// language. If that object is active its renderer bounds are used; otherwise the mesh bounds
	/// are estimated from the text.
	/// </summary>
	public static Vector2 GetTextMeshBounds(tk2dTextMesh textMesh)
	{
		Localizer localizer = textMesh.GetComponent<Localizer>();
		if (localizer != null)
		{
			localizer.UpdateLocalization();
			if (localizer.AsianFont != null && localizer.AsianFont.gameObject.activeSelf)
			{
				return localizer.AsianFont.GetComponent<Renderer>().bounds.size;
			}
		}
		return textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size;
	}

	public static bool ContainsAsianText(string text)
	{
		if (text == null)
		{
			return false;
		}
		// Returns true at the first asian character found; null or empty text is false.
		foreach (char c in text)
		{
			if (Utils.IsAsianChar(c))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsAsianChar(char character)
	{
		// Counts characters strictly between U+2710 and 'ぁ', every character above 'ヿ', and '<'
		// itself.
		return (character > '\u2710' && character < 'ぁ') || character > 'ヿ' || character == '<';
	}

	public static bool IsAsianPunctuationSign(char character)
	{
		return character == '。' || character == '，' || character == '：' || character == '；' || character == '！' || character == '？';
	}

	/// <summary>
	/// Sums each character's advance in the asian font's size and style, then scales the total by
	/// 0.1.
	/// </summary>
	public static float CalculateEstimatedWidthInAsianFont(string text)
	{
		float estimatedWidth = 0f;
		TextMesh asianFont = Prefabs.Instance.AsianFont;
		Font font = asianFont.font;
		CharacterInfo characterInfo;
		int fontSize = asianFont.fontSize;
		FontStyle fontStyle = asianFont.fontStyle;
		for (int i = 0; i != text.Length; i++)
		{
			font.GetCharacterInfo(text[i], out characterInfo, fontSize, fontStyle);
			estimatedWidth += (float)characterInfo.advance;
		}
		return estimatedWidth * 0.1f;
	}

	/// <summary>
	/// Requests the glyph into the font texture before reading its character info. An
	/// ArgumentException is logged and reported as unsupported. A character is supported only if
	/// the font has it and its advance is positive.
	/// </summary>
	public static bool IsSupportedAsianCharacter(char character)
	{
		TextMesh asianFont = Prefabs.Instance.AsianFont;
		Font font = asianFont.font;
		if (font.HasCharacter(character))
		{
			try
			{
				font.RequestCharactersInTexture(character.ToString(), asianFont.fontSize, asianFont.fontStyle);
			}
			catch (ArgumentException)
			{
				UnityEngine.Debug.LogWarning("Threw argument exception whilst checking character.");
				return false;
			}
			CharacterInfo characterInfo;
			if (font.GetCharacterInfo(character, out characterInfo, asianFont.fontSize, asianFont.fontStyle))
			{
				return characterInfo.advance > 0;
			}
		}
		return false;
	}

	/// <summary>
	/// Gives a hop height from 0 to 1. The first 80% of each period is a parabola, 1 − (2p − 1)²,
	/// peaking at mid-hop; the last 20% returns 0. With timer 0.2 and frequency 1, p = 0.25 and the
	/// result is 0.75. Only one period is subtracted from timer per call.
	/// </summary>
	public static float GetJumpOffsetPercent(ref float timer, float jumpFrequency)
	{
		float jumpProgress = timer / jumpFrequency;
		if (jumpProgress > 1f)
		{
			jumpProgress -= 1f;
			timer -= jumpFrequency;
		}
		if (jumpProgress < 0.8f)
		{
			jumpProgress /= 0.8f;
			return 1f - Mathf.Pow(jumpProgress * 2f - 1f, 2f);
		}
		return 0f;
	}

	/// <summary>
	/// Female visuals get the female animation library; any other value gets the male one.
	/// </summary>
	public static void UpdateProtagonistVisuals(tk2dSpriteAnimator animator, ECharacterVisuals visuals)
	{
		if (visuals == ECharacterVisuals.Female)
		{
			animator.Library = Prefabs.Instance.FemaleAnimation;
		}
		else
		{
			animator.Library = Prefabs.Instance.MaleAnimation;
		}
	}

	/// <summary>
	/// Wraps to the opposite bound instead of clamping, so values below the range give maxValue and
	/// values above it give minValue. For example, minValue − 5 still gives maxValue.
	/// </summary>
	public static int ClampCyclonic(int value, int minValue, int maxValue)
	{
		int result;
		if (value < minValue)
		{
			result = maxValue;
		}
		else if (value > maxValue)
		{
			result = minValue;
		}
		else
		{
			result = value;
		}
		return result;
	}

	/// <summary>
	/// Raises y by half the sprite height minus 16, plus offset and MenuOffset, rounded to a whole
	/// unit.
	/// </summary>
	public static Vector3 GetUIMonsterPosition(Vector3 originalPosition, Monster monster, float offset = 0f)
	{
		originalPosition.y += (float)Mathf.RoundToInt((monster.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f - 16f + offset + monster.MenuOffset));
		return originalPosition;
	}

	public static void SetCharacterVisuals(tk2dSpriteAnimator animator, ECharacterVisuals visuals)
	{
		if (visuals == ECharacterVisuals.Female)
		{
			animator.Library = Prefabs.Instance.FemaleAnimation;
		}
		else
		{
			animator.Library = Prefabs.Instance.MaleAnimation;
		}
	}

	/// <summary>
	/// Standard Elo with K = 40. A win is clamped to 5..35 and a loss to −35..−5, and a loss never
	/// takes the rating below zero. For 1000 vs 1000, a win gives +20 and a loss −20. At rating 10,
	/// that −20 becomes −10.
	/// </summary>
	public static int GetEloRatingChange(int rating, int opponentRating, bool won)
	{
		float kFactor = 40f;
		float ratingPower = Mathf.Pow(10f, (float)rating / 400f);
		float opponentRatingPower = Mathf.Pow(10f, (float)opponentRating / 400f);
		float score = (!won) ? 0f : 1f;
		int minChange = (!won) ? -35 : 5;
		int maxChange = (!won) ? -5 : 35;
		int ratingChange = Mathf.RoundToInt(kFactor * (score - ratingPower / (ratingPower + opponentRatingPower)));
		return Mathf.Max(Mathf.Clamp(ratingChange, minChange, maxChange), -rating);
	}

	/// <summary>
	/// A win adds one star. A loss removes half a star outside Bronze, never going below 0.5;
	/// Bronze keeps its stars. More than 5 stars promotes one division and subtracts 5 stars, and
	/// from Diamond it jumps straight to 1200. At 1040 (5 stars), a win gives 6 stars, then next
	/// division with 1 star.
	/// </summary>
	public static int GetUpdatedRatingSub1200(int rating, bool won)
	{
		ELeaderboardDivision leaderboardDivision = Utils.GetLeaderboardDivision(rating);
		float starCount = Utils.GetRatingStarsCount(rating);
		if (won)
		{
			starCount += 1f;
		}
		else if (leaderboardDivision != ELeaderboardDivision.Bronze)
		{
			starCount = Mathf.Max(0.5f, starCount - 0.5f);
		}
		int result;
		if (starCount > 5f && leaderboardDivision == ELeaderboardDivision.Diamond)
		{
			result = 1200;
		}
		else
		{
			if (starCount > 5f)
			{
				leaderboardDivision++;
				starCount -= 5f;
			}
			result = Utils.GetRating(leaderboardDivision, starCount);
		}
		return result;
	}

	/// <summary>
	/// Each non-empty line of the list is compiled as a case-insensitive regex, and every match is
	/// replaced with "***". An invalid pattern makes the Regex constructor throw.
	/// </summary>
	public static string FilterString(string str)
	{
		if (Utils.filterList == null)
		{
			Utils.filterList = Prefabs.Instance.FilterList.text.Split(new char[]
			{
				'\n'
			});
			for (int i = 0; i < Utils.filterList.Length; i++)
			{
				Utils.filterList[i] = Utils.filterList[i].Replace("\r", "");
			}
		}
		string[] array = Utils.filterList;
		for (int j = 0; j < array.Length; j++)
		{
			string pattern = array[j];
			if (!(pattern == string.Empty))
			{
				Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
				str = regex.Replace(str, "***");
			}
		}
		return str;
	}

	/// <summary>
	/// Only OpponentRating has a name; every other stat gives an empty string.
	/// </summary>
	public static string GetUserStatName(EUserStat stat)
	{
		if (stat != EUserStat.OpponentRating)
		{
			return "";
		}
		return "opponent_rating";
	}

	/// <summary>
	/// Season 0 names the banned-players board; season 3 gives "season3".
	/// </summary>
	public static string GetLeaderboardName(int season)
	{
		if (season == 0)
		{
			return "bannedPlayers";
		}
		return "season" + season;
	}

	/// <summary>
	/// Thresholds: 1200 and above is Master, then 1145, 1095 and 1045; anything lower is Bronze.
	/// </summary>
	public static ELeaderboardDivision GetLeaderboardDivision(int rating)
	{
		ELeaderboardDivision result;
		if (rating >= 1200)
		{
			result = ELeaderboardDivision.Master;
		}
		else if (rating >= 1145)
		{
			result = ELeaderboardDivision.Diamond;
		}
		else if (rating >= 1095)
		{
			result = ELeaderboardDivision.Gold;
		}
		else if (rating >= 1045)
		{
			result = ELeaderboardDivision.Silver;
		}
		else
		{
			result = ELeaderboardDivision.Bronze;
		}
		return result;
	}

	/// <summary>
	/// Clamps to 1000..1195 and counts half-stars within each 50-point band. 1045 gives 0.5 stars
	/// and 1040 gives 5.0.
	/// </summary>
	public static float GetRatingStarsCount(int rating)
	{
		rating = Mathf.Clamp(rating, 1000, 1195);
		return (float)((rating + 5) % 50 / 5) * 0.5f + 0.5f;
	}

	/// <summary>
	/// Inverse of the star count, with integer value d for the division. For d = 1 and 0.5 stars it
	/// gives 990 + 50 + 5 = 1045.
	/// </summary>
	public static int GetRating(ELeaderboardDivision division, float stars)
	{
		return 990 + (int)division * 50 + (int)(stars * 10f);
	}

	/// <summary>
	/// Asian languages separate tooltip parts with a space instead of a newline.
	/// </summary>
	public static string GetTooltipNewLine()
	{
		string result;
		if (OptionsManager.Instance.IsAsianLanguage())
		{
			result = " ";
		}
		else
		{
			result = "\n";
		}
		return result;
	}

	/// <summary>
	/// A language missing from the map makes the indexer throw KeyNotFoundException.
	/// </summary>
	public static IFormatProvider GetCultureInfo()
	{
		if (Utils.CultureInfos == null)
		{
			Utils.CultureInfos = new Dictionary<ELanguage, CultureInfo>();
			Utils.CultureInfos.Add(ELanguage.English, CultureInfo.CreateSpecificCulture("en-US"));
			Utils.CultureInfos.Add(ELanguage.Chinese, CultureInfo.CreateSpecificCulture("zh-CN"));
			Utils.CultureInfos.Add(ELanguage.French, CultureInfo.CreateSpecificCulture("fr-FR"));
			Utils.CultureInfos.Add(ELanguage.German, CultureInfo.CreateSpecificCulture("de-DE"));
			Utils.CultureInfos.Add(ELanguage.Italian, CultureInfo.CreateSpecificCulture("it-IT"));
			Utils.CultureInfos.Add(ELanguage.Russian, CultureInfo.CreateSpecificCulture("ru-RU"));
			Utils.CultureInfos.Add(ELanguage.Spanish, CultureInfo.CreateSpecificCulture("es-ES"));
			Utils.CultureInfos.Add(ELanguage.Japanese, CultureInfo.CreateSpecificCulture("ja-JP"));
		}
		return Utils.CultureInfos[OptionsManager.Instance.GetLanguage()];
	}

	/// <summary>
	/// Gives each matching monster a uniform random roll and keeps the highest, picking evenly
	/// among matches. Because rolls are at least 0, the first match always beats the initial −1.
	/// Returns null if nothing matches.
	/// </summary>
	public static Monster DetermineRandomMonster(List<Monster> monsters, Utils.RandomMonsterCondition condition)
	{
		Monster result = null;
		float highestRoll = -1f;
		foreach (Monster current in monsters)
		{
			if (condition(current))
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					result = current;
					highestRoll = roll;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same selection, but the condition also receives sourceMonster.
	/// </summary>
	public static Monster DetermineRandomMonster(Monster sourceMonster, List<Monster> monsters, Utils.RandomMonsterCondition2 condition)
	{
		Monster result = null;
		float highestRoll = -1f;
		foreach (Monster current in monsters)
		{
			if (condition(sourceMonster, current))
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					result = current;
					highestRoll = roll;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reads data as pairs passed to SetIdFromInts and stops at the first pair that is both zero. A
	/// trailing odd element is ignored.
	/// </summary>
	public static void ConstructBannedPlayersList(List<OnlinePlayerID> list, int[] data)
	{
		for (int i = 0; i < data.Length / 2; i++)
		{
			if (data[i * 2] == 0 && data[i * 2 + 1] == 0)
			{
				break;
			}
			OnlinePlayerID onlinePlayerID = new OnlinePlayerID();
			onlinePlayerID.SetIdFromInts(data[i * 2], data[i * 2 + 1]);
			list.Add(onlinePlayerID);
		}
	}

	/// <summary>
	/// Writes each id as a high/low pair in the layout ConstructBannedPlayersList reads. data must
	/// hold at least 2 × list.Count ints, and slots past the list are left unchanged.
	/// </summary>
	public static void GetBannedPlayerData(List<OnlinePlayerID> list, ref int[] data)
	{
		for (int i = 0; i < list.Count; i++)
		{
			data[i * 2] = list[i].IntValueHigh();
			data[i * 2 + 1] = list[i].IntValueLow();
		}
	}

	/// <summary>
	/// Filter used by the first DetermineRandomMonster overload.
	/// </summary>
	public delegate bool RandomMonsterCondition(Monster monster);

	/// <summary>
	/// Filter for the second overload; the first argument is the source monster.
	/// </summary>
	public delegate bool RandomMonsterCondition2(Monster monster1, Monster monster2);
}
