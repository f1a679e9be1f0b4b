/*
 * Draws one entry of the army grid: a monster sprite playing its idle animation with a given
 * shift, and a level label placed from the sprite's height and the monster's offsets. A null
 * monster hides the entry. Awake attaches the MonsterVisuals component that ShowMonster later
 * initialises or disables.
 */
using UnityEngine;

public class MonsterArmyView : MonoBehaviour
{
	public tk2dSprite Monster;
	public tk2dTextMesh Level;
	public tk2dSpriteAnimator Animator;
	public tk2dSprite Shadow;

	protected MonsterVisuals MonsterVisual;

	public void ShowMonster(Monster monster, int level, EShift shift)
	{
		gameObject.SetActive (monster != null);
		if (monster != null)
		{
			Monster.Shift = shift;
			Monster.SetSprite (monster.GetComponent<tk2dBaseSprite> ().Collection, monster.GetComponent<tk2dBaseSprite> ().spriteId);
			// Raises the sprite by half its untrimmed height minus 16, plus MenuOffset, rounded to
			// whole units. For example, height 40 with a zero offset gives 4.
			Monster.transform.localPosition = Utils.VectorChangeY (Monster.transform.localPosition, Mathf.Round (Monster.GetUntrimmedBounds ().size.y / 2 - 16 + monster.MenuOffset));
			Animator.Library = monster.GetComponent<tk2dSpriteAnimator> ().Library;
			Animator.Play ("idle");

			MonsterVisual.ShiftOverride = shift;
			MonsterVisual.Init (monster, Animator, true);

			Level.text = Utils.LOCA ("Lv", ELoca.UI) + GameDefines.GetSpaceChar() + GameDefines.FormatTextAsInfo (level.ToString(), false);
			Level.transform.localPosition = Utils.VectorChangeY (Level.transform.localPosition, Mathf.Round (Monster.GetUntrimmedBounds ().size.y * (1 + monster.CenterOffset.y) - 14 + monster.TargetArrowOffest.y + monster.MenuOffset));
		}
		else
		{
			// Runs even though the object was deactivated just above.
			MonsterVisual.Disable ();
		}
	}

    private void Awake()
    {
		MonsterVisual = Monster.gameObject.AddComponent<MonsterVisuals> ();
    }
}
