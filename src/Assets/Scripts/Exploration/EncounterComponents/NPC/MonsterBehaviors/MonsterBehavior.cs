/*
 * Shared base for exploration movement behaviors. It provides roaming bounds around a farm root or
 * the encounter, and NeedsMonsterBehavior, which the subclasses call every frame to decide whether
 * to move at all.
 */
using UnityEngine;

public class MonsterBehavior : MonoBehaviour 
{
    protected Monster monster;
    protected bool skippedFirstFrame;

    public PhysicalObject PhysObject { get; set; }

    /// <summary>
    /// On a farm the bounds are fixed at ±120 horizontally and ±40 vertically. Otherwise they are
    /// ±MonsterBoundsRange horizontally and 30% of it vertically, so a range of 100 gives ±100 and
    /// ±30.
    /// </summary>
    protected float BoundsRangeLeft
    {
        get
        {
            if (monster.FarmRoot != null)
            {
                return monster.FarmRoot.transform.position.x - 120f;
            }
            return monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange;
        }
    }
    protected float BoundsRangeRight
    {
        get
        {
            if (monster.FarmRoot != null)
            {
                return monster.FarmRoot.transform.position.x + 120f;
            }
            return monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange;
        }
    }
    protected float BoundsRangeBottom
    {
        get
        {
            if (monster.FarmRoot != null)
            {
                return monster.FarmRoot.transform.position.y - 40f;
            }
            return monster.Encounter.transform.position.y - monster.Encounter.MonsterBoundsRange * 0.3f;
        }
    }
    protected float BoundsRangeTop
    {
        get
        {
            if (monster.FarmRoot != null)
            {
                return monster.FarmRoot.transform.position.y + 40f;
            }
            return monster.Encounter.transform.position.y + monster.Encounter.MonsterBoundsRange * 0.3f;
        }
    }

    public bool NeedsMonsterBehavior()
    {
        if (GameController.Instance == null)
        {
            return false;
        }
        if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring) && !GameStateManager.Instance.State.IsState(GameStateManager.GameStates.NavigateCamera))
        {
            return false;
        }
        if (monster.BelongsToPlayer && monster.FarmRoot == null)
        {
            return false;
        }
		if (monster.Encounter != null) 
		{
			if (monster.IsDead () || monster.Encounter.IsChampion) 
			{
				return false;
			}
		}
        // The first call that passes all the earlier checks still returns false and sets the flag,
        // so movement starts one call later.
        if (!skippedFirstFrame)
        {
            skippedFirstFrame = true;
            return false;
        }
        return true;
    }
}
