/*
 * Places one buff icon in a two-column grid by its index and shows its sprite and stack count,
 * recording the drawn count in VisibleStacks.
 */
using UnityEngine;

public class SpecialBuffView : MonoBehaviour 
{
	public tk2dSprite Icon;
	public tk2dTextMesh Stacks;

    public SpecialBuff SpecialBuff { get; set; }
    public int VisibleStacks { get; set; }

    public void UpdateVisuals(int index, int totalBuffs) {

        Vector3 localPosition;
        // With an odd total, the last icon sits alone and centred. For 3 buffs, indices 0 and 1
        // get x -6 and 6 on row y 0, and index 2 gets x 0, y 11.
        if (totalBuffs % 2 == 1 && index == totalBuffs - 1) {
            localPosition.x = 0;
        } else {
            localPosition.x = index % 2 == 0 ? -6 : 6;
        }
        localPosition.y = (index / 2) * 11;
        localPosition.z = -0.1f;
        transform.localPosition = localPosition;

        this.Icon.SetSprite(SpecialBuff.Icon);
        // The count label shows only from 2 stacks up.
        Stacks.gameObject.SetActive(SpecialBuff.Stacks > 1);
        Stacks.text = SpecialBuff.Stacks.ToString();
        VisibleStacks = SpecialBuff.Stacks;
    }
}
