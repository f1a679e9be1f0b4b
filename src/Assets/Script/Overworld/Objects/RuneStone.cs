/*
 * Polls progress flags every frame. Once ChangeSpriteBool is true, it swaps the sprite a single
 * time. When HighlightSpriteBool is true and the completion flag is not, it pulses the highlight
 * and sets the completion flag, so the pulse happens only once for that progress state.
 */
using UnityEngine;

public class RuneStone : MonoBehaviour
{
    public tk2dSprite Sprite;
    public string ChangeSpriteBool;
    public string ChangeSpriteName;

    public GameObject HighlightSprite;
    public string HighlightSpriteBool;
    public string HighlightSpriteCompletedBool;
    public float HighlightDuration;

    protected bool changedSprite = false;

    void Start()
    {
    
    }

    void Update()
    {
	    if( !changedSprite && ProgressManager.Instance.GetBool(ChangeSpriteBool) )
	    {
		    changedSprite = true;
		    Sprite.SetSprite( ChangeSpriteName );
	    }
        // Setting the completion flag right after starting the pulse keeps later frames from
        // restarting it.
        if (ProgressManager.Instance.GetBool(HighlightSpriteBool ) && !ProgressManager.Instance.GetBool(HighlightSpriteCompletedBool))
        {
            ColorTween.StartTween(HighlightSprite, GameDefines.GrayZeroA, GameDefines.Gray, HighlightDuration, ColorTween.Type.PulseOnce);
            ProgressManager.Instance.SetBool(HighlightSpriteCompletedBool, true);
        }
    }
}
