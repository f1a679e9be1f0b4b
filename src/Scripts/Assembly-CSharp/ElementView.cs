/*
 * Shows a monster's elemental weaknesses, resistances and attack types as rows of tk2d icons, laid
 * out for either facing direction. SetMonster first hides every icon and mirrors its x to the
 * given direction. It then fills Weaknesses and Resists from the monster's element-modifier
 * passives, and fills Attacks from the distinct elements of its damage actions, each list by index
 * from zero. Each row's header icon then shifts six units per filled icon, times the direction.
 * SetHighlighted either tints all icons gray or dims them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElementView : MonoBehaviour
{
	/// <summary>
	/// Holds how many icons each row has filled so far. SetMonster resets it, then uses it both as
	/// the next list index and to offset the row header.
	/// </summary>
	protected int weaknessCounter;

	protected int resistCounter;

	protected int attackCounter;

	public List<tk2dSprite> Weaknesses;

	public List<tk2dSprite> Resists;

	public List<tk2dSprite> Attacks;

	public tk2dSprite PhysicalIcon;

	public tk2dSprite MagicalIcon;

	public tk2dSprite WeaknessIcon;

	public tk2dSprite ResistIcon;

	public GameObject AttackElementContainer;

	private void Awake()
	{
	}

	public void SetMonster(Monster monster, int direction)
	{
		ClearElements(Weaknesses, direction);
		ClearElements(Resists, direction);
		ClearElements(Attacks, direction);
		weaknessCounter = 0;
		resistCounter = 0;
		attackCounter = 0;
		// A positive Modifier counts as a weakness and a zero or negative one as a resistance.
		// Each list must hold at least as many sprites as there are passives of its kind.
		foreach (PassiveSkill passiveSkill in monster.SkillManager.Passives)
		{
			PassiveElementModifier passiveElementModifier = passiveSkill as PassiveElementModifier;
			if (passiveElementModifier != null)
			{
				if (passiveElementModifier.Modifier > 0f)
				{
					SetIcon(Weaknesses, weaknessCounter, passiveElementModifier.Element);
					weaknessCounter++;
				}
				else
				{
					SetIcon(Resists, resistCounter, passiveElementModifier.Element);
					resistCounter++;
				}
			}
		}
		// Slots 1–4 flag which elements were seen, indexed by the element's integer value. Slot 5
		// flags physical damage and slot 6 magical damage.
		bool[] attackTypeUsed = new bool[7];
		int attackElementCount = 0;
		foreach (BaseAction baseAction in monster.SkillManager.Actions)
		{
			ActionDamage damageAction = baseAction.GetComponent<ActionDamage>();
			if (damageAction != null)
			{
				ref bool usesPhysical = ref attackTypeUsed[5];
				usesPhysical = (usesPhysical || damageAction.Type == EDamageType.Physical);
				ref bool usesMagical = ref attackTypeUsed[6];
				usesMagical = (usesMagical || damageAction.Type == EDamageType.Magical);
				// Checking the flag first means each element is counted once, however many actions
				// use it.
				if (damageAction.GetElement(monster) != EElement.None && !attackTypeUsed[(int)damageAction.GetElement(monster)])
				{
					attackElementCount++;
					attackTypeUsed[(int)damageAction.GetElement(monster)] = true;
				}
			}
		}
		PhysicalIcon.gameObject.SetActive(attackTypeUsed[5]);
		MagicalIcon.gameObject.SetActive(attackTypeUsed[6]);
		// When both icons are shown, the magical icon moves eight units against the direction so
		// it does not overlap the physical icon. For example, it goes to x = -8 for direction 1
		// and to x = 8 for direction -1.
		MagicalIcon.transform.localPosition = (attackTypeUsed[5] ? new Vector3((float)(-8 * direction), 0f, 0f) : new Vector3(0f, 0f, 0f));
		PhysicalIcon.transform.localPosition = Utils.VectorChangeX(PhysicalIcon.transform.localPosition, Mathf.Abs(PhysicalIcon.transform.localPosition.x) * (float)direction);
		for (int i = 1; i < 5; i++)
		{
			if (attackTypeUsed[i])
			{
				SetIcon(Attacks, attackCounter, (EElement)i);
				attackCounter++;
			}
		}
		// Example: two weaknesses with direction 1 put the header at x = -12, and with direction
		// -1 at x = 12.
		WeaknessIcon.transform.localPosition = new Vector3((float)(weaknessCounter * -6 * direction), WeaknessIcon.transform.localPosition.y, 0f);
		ResistIcon.transform.localPosition = new Vector3((float)(resistCounter * -6 * direction), ResistIcon.transform.localPosition.y, 0f);
		AttackElementContainer.transform.localPosition = new Vector3((float)(attackCounter * -6 * direction), AttackElementContainer.transform.localPosition.y, 0f);
	}

	private void SetIcon(List<tk2dSprite> elements, int index, EElement icon)
	{
		elements[index].gameObject.SetActive(true);
		elements[index].SetSprite(GameDefines.GetElementIconString(icon));
	}

	/// <summary>
	/// Sets each sprite's x to |x| × direction and deactivates the sprite. For example, x = 5 and x
	/// = -5 both become -5 for direction -1.
	/// </summary>
	private void ClearElements(List<tk2dSprite> elements, int direction)
	{
		foreach (tk2dSprite tk2dSprite in elements)
		{
			tk2dSprite.transform.localPosition = Utils.VectorChangeX(tk2dSprite.transform.localPosition, Mathf.Abs(tk2dSprite.transform.localPosition.x) * (float)direction);
			tk2dSprite.gameObject.SetActive(false);
		}
	}

	public void SetHighlighted(bool highlighted)
	{
		SetElementsHighlighted(Weaknesses, highlighted);
		SetElementsHighlighted(Resists, highlighted);
		SetElementsHighlighted(Attacks, highlighted);
		// Highlighted icons use GameDefines.Gray, and all others use a fixed dark gray of 0.35.
		PhysicalIcon.color = (highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f));
		MagicalIcon.color = (highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f));
		ResistIcon.color = (highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f));
		WeaknessIcon.color = (highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f));
	}

	private void SetElementsHighlighted(List<tk2dSprite> elements, bool highlighted)
	{
		foreach (tk2dSprite tk2dSprite in elements)
		{
			tk2dSprite.color = (highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f));
		}
	}
}
