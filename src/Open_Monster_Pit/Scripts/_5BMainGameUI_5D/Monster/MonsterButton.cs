/*
 * Shows one monster as an animated, clipped portrait inside a list button, and sets the colours
 * for dimming and preselection. SetMonster reads and writes the player's inactive monster list and
 * keeps a position in that list across calls. A null monster hides the button and makes it
 * unselectable. Monsters with a portrait animation show it unclipped; other monsters show their
 * world sprite cropped to the button's background.
 */
using System;
using UnityEngine;

public class MonsterButton : MonsterMenuItem
{
	public tk2dClippedSprite Sprite;
	public tk2dSpriteAnimator animator;
	public tk2dSlicedSprite Background;
	public MenuListItem MenuListItem;
	public tk2dSprite SwitchSign;

	protected int monsterIndex;
	public Monster Monster { get; protected set; }

    private void Start()
    {
		
	}

	public override void SetMonster(Monster monster, int direction = 1, bool switchWithPrevious = false)
	{
		// Switching writes into the monsterIndex stored by an earlier non-switching call. That
		// earlier call must have found the monster in the list, or the stored index is -1.
		if (switchWithPrevious)
		{
			PlayerController.Instance.Monsters.Inactive.RemoveAt (monsterIndex);
			PlayerController.Instance.Monsters.Inactive.Insert (monsterIndex, monster);
		}
		else
		{
			// IndexOf returns -1 when the monster is not in the inactive list, and also when it is
			// null.
			monsterIndex = PlayerController.Instance.Monsters.Inactive.IndexOf (monster);
		}

		Monster = monster;
		gameObject.SetActive (monster != null);
		MenuListItem.IsSelectable = monster != null;
		if (monster == null)
		{
			return;
		}

		Sprite.Shift = monster.Shift;

		if (monster.PortraitAnimation != null)
		{
			Sprite.SetSprite (Prefabs.Instance.MonsterPortraitCollection, monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation> ().FirstValidClip.GetFrame (0).spriteId);
			animator.Library = monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation> ();

			Sprite.ClipRect = new Rect (0, 0, 1, 1);
			Sprite.transform.localPosition = new Vector3 (0, 0, -0.2f);
		}
		else
		{
			Sprite.SetSprite (monster.GetComponent<tk2dBaseSprite> ().Collection, monster.GetComponent<tk2dBaseSprite> ().spriteId);
			animator.Library = monster.GetComponent<tk2dSpriteAnimator> ().Library;

			Bounds size = Sprite.GetUntrimmedBounds ();
			// Two units are removed from each background dimension to get the visible area.
			float ySize = Background.dimensions.y - 2;
			float xSize = Background.dimensions.x - 2;
			Rect clipRect = new Rect ();
			// The cast truncates before the integer halving. For example, sprite height 41 and
			// ySize 30 give (int)11 / 2 = 5; with a zero offset that makes y = 5/41 and height =
			// 30/41, both as fractions of the sprite.
			clipRect.y = ((int)(size.size.y - ySize) / 2 + monster.PortraitOffset.y) / size.size.y;
			clipRect.height = (ySize) / size.size.y;
			// A sprite that fits the width is not cropped horizontally; only the height is always
			// clipped.
			if (size.size.x > xSize)
			{
				clipRect.x = ((int)(size.size.x - xSize) / 2 + monster.PortraitOffset.x) / size.size.x;
				clipRect.width = (xSize) / size.size.x;
			}
			else
			{
				clipRect.x = 0;
				clipRect.width = 1;
			}
			Sprite.ClipRect = clipRect;
			// The x offset is mirrored by direction. An odd sprite height adds one unit to y
			// through the % 2 term.
			Sprite.transform.localPosition = new Vector3 (-monster.PortraitOffset.x * direction, -monster.PortraitOffset.y + size.size.y % 2, -0.2f);
		}
		PlayAnimation (true);
		SwitchSign.gameObject.SetActive (false);
	}

	public override Monster GetMonster()
	{
		return Monster;
	}

	public void PlayAnimation(bool play)
	{
		if (play)
		{
			animator.Play ("idle");
		}
		else
		{
			animator.Stop ();
			animator.SetFrame (0);
		}
	}

	public void SetMonsterBlack(bool isBlack)
	{
		if (isBlack)
		{
			Sprite.color = Color.black;
		}
		else
		{
			Sprite.color = Color.gray;
		}
		ColorTweenOverwriter overwrite = Sprite.GetComponent<ColorTweenOverwriter> ();
		if (overwrite == null)
		{
			overwrite = Sprite.gameObject.AddComponent<ColorTweenOverwriter> ();
		}
		// Both the origin colour and the target colour become the colour just set, so a later
		// colour tween ends at black or grey.
		overwrite.OriginColor = Sprite.color;
		overwrite.OverwriteTargetColor = isBlack;
		overwrite.TargetColor = Sprite.color;
	}

	public override void SetPreselected(bool preselected)
	{
		// A preselected button darkens to 0.25 grey and shows the switch sign; otherwise the
		// button is plain grey.
		Color color = Color.gray;
		if (preselected)
		{
			color = new Color (0.25f, 0.25f, 0.25f);
		}
		Background.color = color;
		Sprite.color = color;

		SwitchSign.GetComponent<tk2dSprite> ().color = GameDefines.Gray;
		SwitchSign.gameObject.SetActive (preselected);
		ColorTweenOverwriter.Add (gameObject, true);
	}
}
