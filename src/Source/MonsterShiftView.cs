/*
 * Shows one shift option: the monster's sprite, idle animation, base stats and shift passive
 * skill, plus fade in and fade out helpers. Awake adds a MonsterVisuals component and records the
 * sprite's start position. SetMonster uses that position as the base for
 * Utils.GetUIMonsterPosition on every call.
 */
using UnityEngine;

public class MonsterShiftView : MonoBehaviour
{
	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator Animator;
	public BaseStatsView BaseStats;
	public tk2dSprite SkillIcon;
	public GameObject SkillCaption;
	public tk2dTextMesh SkillName;
	public MenuListItem MenuItem;

	public MonsterVisuals MonsterVisuals { get; set; }

	private Vector3 originalMonsterPos;

	private void Awake()
	{
		MonsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
		originalMonsterPos = MonsterSprite.transform.localPosition;
	}

	public void SetMonster(Monster monster)
	{
		BaseStats.DisplayBaseStats(monster);

		MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
		Animator.Library = monster.Animator.Library;
		Animator.Play("idle");
        MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos, monster);
        MonsterVisuals.Init(monster, Animator, true);

		PassiveSkill shiftPassive = monster.SkillManager.GetShiftPassive();
		// If there is no shift passive, the icon and name keep whatever was set before.
		if (shiftPassive != null)
		{
			SkillIcon.SetSprite(shiftPassive.GetIcon());
			SkillName.text = shiftPassive.GetName();
		}
	}

	public void SetVisible(bool visible, bool includeMonster)
	{
		if (visible)
		{
			ColorTween.Fadein(gameObject, 0.0f, true);
		}
		else
		{
			ColorTween.FadeOut(gameObject, 0.5f, true);
			if (includeMonster)
			{
				MonsterVisuals.Stop();
			}
		}
		
		// With includeMonster false, the sprite's running color tween is ended so the monster is
		// handled separately from the panel fade.
		if(!includeMonster)
		{
			ColorTween.EndTween(MonsterSprite.gameObject, true, false);
		}
	}
}
