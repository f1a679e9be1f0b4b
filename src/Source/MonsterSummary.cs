/*
 * Shows one active-team monster as a summary entry: its stats, level, name, skill points, sprite
 * and idle animation. The entry remembers the monster's index in the player's active list. A later
 * SetMonster call with switchWithPrevious writes the new monster into that slot instead of looking
 * the index up.
 */
using UnityEngine;

public class MonsterSummary : MonsterMenuItem
{
	public tk2dTextMesh AttackValue;
	public tk2dTextMesh MagicValue;
	public tk2dTextMesh DefenseValue;
	public tk2dTextMesh HealthValue;
	public tk2dTextMesh ManaValue;
	public tk2dTextMesh Level;
	public tk2dTextMesh Name;
	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator MonsterAnimator;
	public GameObject Root;
	public MenuListItem MenuItem;
	public tk2dSlicedSprite Background;
	public tk2dSprite SwitchSign;
	public tk2dTextMesh SkillPoints;
	public tk2dSlicedSprite DisabledLayer;

	public MonsterVisuals MonsterVisuals { get; protected set; }
	public Monster Monster { get; protected set; }

	/// <summary>
	/// Taken from IndexOf on the last call without switchWithPrevious, and -1 if the monster was
	/// not in the list. It is used as the slot for replacement.
	/// </summary>
	protected int monsterIndex;
	protected Vector3 originalSpritePos;

	public override void SetMonster(Monster monster, int direction = 1, bool switchWithPrevious = false)
	{
		if(switchWithPrevious)
		{
			// Replaces the monster in the remembered slot. This needs an earlier SetMonster call
			// without the switch flag to have set monsterIndex.
			PlayerController.Instance.Monsters.Active.RemoveAt(monsterIndex);
			PlayerController.Instance.Monsters.Active.Insert(monsterIndex, monster);			
		}
		else
		{
			monsterIndex = PlayerController.Instance.Monsters.Active.IndexOf(monster);
		}

		// A null monster hides Root but still clears Monster and hides SwitchSign.
		Root.gameObject.SetActive(monster != null);

		// Idle restarts only when a different monster is shown, so refreshing the same monster
		// does not reset its animation.
		bool changedMonster = this.Monster != monster;
		this.Monster = monster;

		if(monster != null)
		{
			monster.CalculateCurrentStats();

			AttackValue.text = monster.CurrentStats.attack.ToString();
			MagicValue.text = monster.CurrentStats.magic.ToString();
			DefenseValue.text = monster.CurrentStats.defense.ToString();
			HealthValue.text = monster.CurrentStats.health.ToString();
			ManaValue.text = monster.CurrentStats.mana.ToString();
			Level.text = "Lvl " + monster.Level;
			Name.text = monster.GetName();

            SkillPoints.gameObject.SetActive(monster.SkillManager.SkillPoints > 0);
			// The label is singular only for exactly 1 point, so 2 gives the plural form. The text
			// is hidden at 0.
			SkillPoints.text = monster.SkillManager.SkillPoints + GameDefines.GetSpaceChar() + (monster.SkillManager.SkillPoints > 1 ? Utils.LOCA("Skillpoints", ELoca.UI) : Utils.LOCA("Skillpoint", ELoca.UI));

			MonsterSprite.Shift = monster.Shift;
            MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
    	    MonsterAnimator.Library = monster.Animator.Library;

            if(changedMonster)
            {
                MonsterAnimator.Play("idle");
            }

            MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition(originalSpritePos, monster);
			MonsterVisuals.Init(monster, MonsterAnimator, true);
		}

		SwitchSign.gameObject.SetActive(false);
	}

	public void SetDisabled(bool disabled)
	{
		DisabledLayer.gameObject.SetActive(disabled);
		MenuItem.SetDisabled(disabled);
	}

	public override Monster GetMonster()
	{
		return Monster;
	}

	public override void SetPreselected(bool preselected)
	{
		// Preselected entries get a darker grey (0.25) than the default Color.gray background.
		Color colorBg = Color.gray;

		if (preselected)
		{
			colorBg = new Color(0.25f, 0.25f, 0.25f);
		}

		Background.color = colorBg;
		ColorTweenOverwriter.Add(gameObject);

		SwitchSign.gameObject.SetActive(preselected);
		SwitchSign.GetComponent<tk2dSprite>().color = GameDefines.Gray;
	}
	
	public void Close()
	{
		Root.gameObject.SetActive(false);
	}

	private void Awake()
	{
        MonsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
        DisabledLayer.gameObject.SetActive(false);

        // The start position is captured before any SetMonster call moves the sprite, and it is
        // the base for later placement.
        originalSpritePos = MonsterSprite.transform.localPosition;
	}

    private void Update()
    {
	}
}
