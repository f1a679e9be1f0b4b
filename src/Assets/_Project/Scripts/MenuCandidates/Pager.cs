/*
 * Shows a page counter with two blinking arrows, and passes each arrow click's direction to
 * whatever handler a caller assigned to OnPageChange.
 */
using UnityEngine;

public class Pager : MonoBehaviour
{
    public tk2dTextMesh PageText;
    public tk2dSprite LeftArrow;
    public tk2dSprite RightArrow;

    public delegate void PageChangeFunction(int direction);
    public PageChangeFunction OnPageChange;

    public void PageArrowClicked(int direction)
    {
        if (OnPageChange != null)
            OnPageChange(direction);
    }

    public void UpdatePager(int currentPage, int maxPages)
    {
        gameObject.SetActive(maxPages > 1);
        // currentPage is zero-based, so page 0 of 3 reads 1/3; with one page or fewer the whole
        // pager is hidden.
        PageText.text = Utils.LOCA("Page", ELoca.UI) + GameDefines.GetSpaceChar() + (currentPage + 1) + "/" + maxPages;
    }

    // Update is called once per frame
    void Update()
    {
        Color arrowColor = Mathf.Sin(Time.timeSinceLevelLoad * 7.5f) > 0 ? GameDefines.Gray : new Color(0.3f, 0.3f, 0.3f);
        LeftArrow.color = arrowColor;
        RightArrow.color = arrowColor;
    }
}
