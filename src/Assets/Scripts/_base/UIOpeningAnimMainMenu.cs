/*
 * Main-menu variant that only scales elements in, from 1.25 wide and zero high, without sliding.
 */
using UnityEngine;

public class UIOpeningAnimMainMenu : UIOpeningAnim
{

    public override void AnimateElement(GameObject element, float delay)
    {
        Vector2 initScale = new Vector2(1.25f, 0);
        element.transform.localScale = initScale;
        ScaleTween.StartTween(element, initScale, Vector2.one, .1f, ScaleTween.Type.Linear, delay);
    }
}
