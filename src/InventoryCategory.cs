/*
 * Lays out one tab in a horizontal row of inventory category tabs, where exactly the tab whose
 * Index matches the given index is widened, tinted and has its text shown. SetExpanded computes
 * each tab's position from the widths and the number of InventoryMenu.ECategory values, then
 * either snaps or tweens size, icon and position. isExpanded remembers the previous state so the
 * size tweens run only on a change.
 */
using System;
using UnityEngine;

public class InventoryCategory : MonoBehaviour
{
    #region Variables Declaration
    public tk2dSprite Icon;
    public tk2dTextMesh Text;
    public tk2dTiledSprite Background;
    public Vector3 IconExpandedOffset;
    public float ExpandedWidth;
    public float MinimizedWidth;
	
    protected bool isExpanded;
    #endregion
    public int Index{get;set;}

    public float AnimDuration = 0.1f;

    public void SetExpanded(int expandedIndex, bool animate)
    {
		bool newExpanded = expandedIndex == Index;

        // The expanded tab is lighter and has a gray icon; collapsed tabs are gray with a dark
        // gray icon.
        Background.color = newExpanded ? new Color(0.75f,0.75f,0.75f) : GameDefines.Gray;
        Icon.color = newExpanded ? GameDefines.Gray : GameDefines.DarkGray;

        // Clearing timers cancels a ShowText still pending from an earlier expand, so text never
        // appears on a tab that has since collapsed.
        Timer.EndTimers(gameObject);
        int count = System.Enum.GetNames(typeof(InventoryMenu.ECategory)).Length;
        // The row is centred on 0 with 2-unit gaps. For 3 categories, MinimizedWidth 10 and
        // ExpandedWidth 30, the total width is 54 and the left edge is -27. If tab 0 is expanded,
        // tab 1 lands at -27+30+0+5 = 8 and tab 2 at -27+30+12+5 = 20.
        float offsetX = -(((MinimizedWidth+2) * (count-1)) + ExpandedWidth)/2 + (expandedIndex < Index ? ExpandedWidth : MinimizedWidth) + ((Index-1) * (MinimizedWidth+2)) + (expandedIndex == Index ? ExpandedWidth/2 : MinimizedWidth/2);
        Vector3 eEndPos = new Vector3(offsetX,transform.localPosition.y,-0.1f);
        if (animate)
        {			
            if (newExpanded != isExpanded)
            {			
                PositionTween.StartTween(Icon.gameObject,newExpanded ? new Vector3(0,0,-0.1f) : IconExpandedOffset, newExpanded ? IconExpandedOffset : new Vector3(0,0,-0.1f),AnimDuration,PositionTween.Type.Linear,0);
                DimensionTween.StartTween(Background.gameObject,new Vector2(newExpanded ? MinimizedWidth : ExpandedWidth,Background.dimensions.y), 
                                          new Vector2(newExpanded ? ExpandedWidth : MinimizedWidth, Background.dimensions.y),AnimDuration,DimensionTween.Type.Linear,0);
                if (!newExpanded)
                {
                    Text.gameObject.SetActive(false);
                }
                else
                {
                    // Text appears only after the 0.1 s expand, so it does not show over a
                    // background that is still narrow.
                    Timer.StartTimer(gameObject,0.1f,ShowText);
                }
            }
            // The position tween runs even without a state change, because other tabs' expansion
            // moves this one.
            PositionTween.StartTween(gameObject, transform.localPosition,eEndPos,AnimDuration,PositionTween.Type.Linear,0);
            
        }
        else
        {
            Icon.transform.localPosition = newExpanded ? IconExpandedOffset : new Vector3(0,0,-0.1f);
            Background.dimensions = new Vector2(newExpanded ? ExpandedWidth : MinimizedWidth,Background.dimensions.y);
            Text.gameObject.SetActive(newExpanded);
            transform.localPosition = eEndPos;
        }

        isExpanded = newExpanded;
    }
    void ShowText()
    {
        Text.gameObject.SetActive(true);
    }

    #region MonoBehaviour
    void Start()
    {
    }
    void Update()
    {
    }
    #endregion
}
