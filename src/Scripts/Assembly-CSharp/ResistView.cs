/*
 * Fills one entry with an element's icon, a weakness or resistance sign, and a localized title. A
 * positive Modifier means weakness, and zero or negative means resistance.
 */
using UnityEngine;

public class ResistView : MonoBehaviour
{
	public void SetElement(PassiveElementModifier elementPassive)
	{
		ElementIcon.SetSprite(GameDefines.GetElementIconString(elementPassive.Element));
		ResistIcon.SetSprite((elementPassive.Modifier > 0f) ? "WeaknessSign" : "ResistanceSign");
		Title.text = ((elementPassive.Modifier > 0f) ? Utils.LOCA("Weak", ELoca.UI) : Utils.LOCA("Resist", ELoca.UI));
	}

	public tk2dSprite ElementIcon;

	public tk2dSprite ResistIcon;

	public tk2dTextMesh Title;
}
