/*
 * Holds inspector references that pair a familiar prefab with its menu list item and sprite. It
 * has no behaviour of its own.
 */
using UnityEngine;

public class SelectFamiliarButton : MonoBehaviour
{
    public GameObject FamiliarPrefab;
    public MenuListItem MenuItem;
    public GameObject FamiliarSprite;
}
