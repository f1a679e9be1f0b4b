using System;
using UnityEngine;

/// <summary>
/// Special component for menu items in combat menu
/// </summary>
public class CombatMenuItem : MonoBehaviour
{
    /// <summary>
    /// Sprites for the Icons
    /// </summary>
    public tk2dSprite LevelIcon, ElementIcon, TypeIcon, TypeDownArrow, SwitchArrow;

    /// <summary>
    /// Current position
    /// </summary>
    protected Vector3 originalPosition;


    /// <summary>
    /// Update the action specific data
    /// </summary>
    /// <param name="action">The action to use for setting up the menu item</param>
    /// <param name="isHighestCastable">Indicates whether the action is the highest evolution</param>
    public void SetAction(BaseAction action, bool isHighestCastable, Monster monster)
    {
        // The level icon marks actions below the highest castable one.
        LevelIcon.gameObject.SetActive(!isHighestCastable);
        // The switch arrow is reset on every rebuild. SwitchPressed turns it back on.
        SwitchArrow.gameObject.SetActive(false);

        // Damage Icons
        ActionDamage damageAction = action.GetComponent<ActionDamage>();
        if (damageAction != null)
        {
            MenuListItem menuItem = GetComponent<MenuListItem>();

            // Element
            ElementIcon.gameObject.SetActive(damageAction.GetElement(monster) != EElement.None);
            if (damageAction.GetElement(monster) != EElement.None)
            {
                ElementIcon.SetSprite(GameDefines.GetElementIconString(damageAction.GetElement(monster)));
            }

            // Type
            TypeIcon.gameObject.SetActive(true);
            TypeIcon.SetSprite(damageAction.Type == EDamageType.Physical ? "ElementPhysical" : "ElementMagical");

            // Update text to correct the position of the element/type icons
            menuItem.Text.GetComponent<TextFontAdjuster>().UpdateFont();

            // Set element/type icon after text setting
            TypeIcon.transform.localPosition = menuItem.Text.transform.localPosition + Vector3.right * (Utils.GetTextMeshBounds(menuItem.Text).x + 6f);
            ElementIcon.transform.localPosition = menuItem.Text.transform.localPosition + Vector3.right * (Utils.GetTextMeshBounds(menuItem.Text).x + 15f);

            // Arrow Indicator
            if (damageAction.GetComponent<ActionShieldBurst>() != null)
            {
                // Shield burst shows the down arrow when the current monster has no shield. Other
                // damage shows it when the type stat relative to the opponent is below 0.7.
                TypeDownArrow.gameObject.SetActive(CombatController.Instance.CurrentMonster.Shield == 0);
            }
            else
            {
                TypeDownArrow.gameObject.SetActive(CombatController.Instance.CurrentMonster.GetTypeStatRelativeToOpposite(damageAction.Type) < 0.7f);
            }
        }
        else
        {
            ElementIcon.gameObject.SetActive(false);
            TypeIcon.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Update level icon
    /// </summary>
    protected void Update()
    {
        // (int)(time * 4) % 2 alternates between 0 and 1 every quarter second, so the icon bobs 1
        // unit twice a second.
        int offset = (int)(Time.time * 4) % 2;
        LevelIcon.transform.localPosition = originalPosition + Vector3.up * offset;
    }


    /// <summary>
    /// Gets the default icon position
    /// </summary>
    protected void Awake()
    {
        // Base position is captured before any bobbing offset is applied.
        originalPosition = LevelIcon.transform.localPosition;
    }
} // end of CombatMenuItem
