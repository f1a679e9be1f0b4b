/*
 * Shows a Monster as a portrait in a clipped sprite and marks it as selected or not. SetMonster
 * uses either the monster's own portrait animation or its regular sprite cropped by
 * Utils.SetPortraitRect. SetSelected then tints the sprite and background and, through
 * UpdateAnimation, plays idle only while the portrait is selected.
 */
using UnityEngine;

public class MonsterPortrait : MonoBehaviour
{
	public tk2dSpriteAnimator Animator
	{
		get
		{
			return this.animator;
		}
	}

	private void Awake()
	{
		// Storing the background color before any SetSelected call lets a later selection restore
		// it after dimming.
		if (this.background != null)
		{
			this.originalBackgroundColor = this.background.color;
		}
	}

	private void Start()
	{
	}

	public void SetMonster(Monster monster)
	{
		this.monster = monster;
		// A null monster is stored, but the sprite shown before stays in place.
		if (monster == null)
		{
			return;
		}
		this.sprite.Shift = monster.Shift;
		if (monster.PortraitAnimation != null)
		{
			this.sprite.SetSprite(Prefabs.Instance.MonsterPortraitCollection, monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>().FirstValidClip.GetFrame(0).spriteId);
			this.animator.Library = monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>();
			this.sprite.ClipRect = new Rect(0f, 0f, 1f, 1f);
			this.sprite.transform.localPosition = new Vector3(0f, 0f, -0.2f);
			this.sprite.FlipX = (monster.Direction < 0);
		}
		else
		{
			this.sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
			this.animator.Library = monster.Animator.Library;
			Utils.SetPortraitRect(this.sprite, monster.PortraitOffset, monster.Direction);
		}
		this.UpdateAnimation(false);
	}

	public void SetSelected(bool isSelected)
	{
		this.isSelected = isSelected;
		if (isSelected)
		{
			this.sprite.color = Color.gray;
			if (this.background != null)
			{
				this.background.color = this.originalBackgroundColor;
			}
		}
		else
		{
			this.sprite.color = new Color(0.125f, 0.125f, 0.125f);
			if (this.background != null)
			{
				// An unselected portrait dims each background RGB channel to a quarter, and the
				// three-argument Color constructor sets alpha to 1.
				this.background.color = new Color(this.originalBackgroundColor.r * 0.25f, this.originalBackgroundColor.g * 0.25f, this.originalBackgroundColor.b * 0.25f);
			}
		}
		if (this.monster != null)
		{
			this.UpdateAnimation(false);
		}
	}

	public void UpdateAnimation(bool forcePause = false)
	{
		if (this.isSelected && !forcePause)
		{
			this.animator.Play("idle");
		}
		else
		{
			this.animator.Stop();
		}
	}

	private void Update()
	{
	}

	[SerializeField]
	private tk2dClippedSprite sprite;

	[SerializeField]
	private tk2dSpriteAnimator animator;

	[SerializeField]
	private tk2dSlicedSprite background;

	private bool isSelected;

	private Monster monster;

	private Color originalBackgroundColor;
}
