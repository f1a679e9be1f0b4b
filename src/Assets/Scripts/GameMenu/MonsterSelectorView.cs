/*
 * One grid slot in the monster selector. It copies a monster's sprite and animation, positions the
 * sprite using the monster's menu offset, and carries a disabled overlay whose flag the selector
 * reads when a monster is picked.
 */
using UnityEngine;

public class MonsterSelectorView : MonoBehaviour
{
	public Monster Monster
	{
		get;
		protected set;
	}
	
	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator Animator;
    public tk2dSprite Shadow;
    public GameObject DisabledLayer;
    public bool IsDisabled
    {
        get;
        protected set;
    }

	protected MonsterVisuals MonsterVisual;

	void Awake()
	{
		// MonsterVisuals is attached to the sprite object at runtime and set up for each monster
		// in ShowMonster.
		MonsterVisual = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
	}

	public void ShowMonster(Monster monster)
	{
		// A null monster hides the slot and disables its visuals.
		gameObject.SetActive(monster != null);
		Monster = monster;
        if (monster != null)
        {
			MonsterVisual.Init(monster, Animator, true);
			MonsterSprite.SetSprite(monster.GetComponent<tk2dBaseSprite>().Collection, monster.GetComponent<tk2dBaseSprite>().spriteId);
            // The vertical offset is round(untrimmed height / 2 - 16 + MenuOffset). A 48-unit
            // sprite with offset 0 sits at 8, and a 32-unit sprite sits at 0.
            MonsterSprite.transform.localPosition = MonsterSprite.transform.localPosition.VectorChangeY(Mathf.Round(MonsterSprite.GetUntrimmedBounds().size.y / 2.0f - 16.0f + monster.MenuOffset));
            
            Animator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
		    Animator.Play("idle");
        }
		else
		{
			MonsterVisual.Disable();
		}
    }

    public void SetDisabled(bool isDisabled)
    {
        DisabledLayer.SetActive(isDisabled);
        IsDisabled = isDisabled;
    }
}
