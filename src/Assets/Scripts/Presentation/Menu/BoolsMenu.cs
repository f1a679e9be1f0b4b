/*
 * Only holds inspector references for a menu list, its frame and a cheat menu.
 */
using UnityEngine;

public class BoolsMenu : MonoBehaviour {
    public MenuList MenuList;
    public tk2dTiledSprite Header;
    public tk2dSlicedSprite Background;
    public CheatMenu CheatMenu;
}
