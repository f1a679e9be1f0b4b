/*
 * Shows a banner with the name of the map area the player has just entered, and only when that
 * area differs from the last one shown. Show fades the text and background in, and it starts a
 * 4-second timer that calls Hide. Hide cancels any running tweens and timers, then flattens the
 * banner.
 */
using UnityEngine;

public class AreaTitle : MonoBehaviour {
    public tk2dTextMesh TextName;
    public tk2dBaseSprite Background;
	
    protected MapArea LastMapArea;
    protected bool isVisible;


    public void Show(){
        MapArea currentMapArea = PlayerController.Instance.Minimap.CurrentEntry.MapArea;

        // If the player re-enters the same area, nothing happens. LastMapArea is kept after Hide,
        // so the banner plays again only after a different area has been shown.
        if (LastMapArea != currentMapArea) {
            isVisible = true;
            LastMapArea = currentMapArea;
            TextName.text = currentMapArea.GetName();
            Background.color = GameDefines.BlackZeroA;
			TextName.color = GameDefines.GrayZeroA;
			ColorTween.StartTween(TextName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, 
				ColorTween.Type.Linear, 0.5f);
			ColorTween.StartTween(gameObject, GameDefines.BlackZeroA, GameDefines.Black, 0.5f, ColorTween.Type.Linear,
                0.5f);
			Timer.StartTimer(gameObject, 4f, Hide);
            // Hide leaves the scale at x 2, y 0, so the scale is reset here before the banner is
            // shown again.
            transform.localScale = Vector3.one;
            gameObject.SetActive(true);
        }         
    }

    public void Hide() {
        if (isVisible) {
            isVisible = false;
            // The fade-in and the pending 4-second Hide timer are stopped first, so they don't run
            // alongside the shrink.
            ColorTween.EndTween(gameObject);
			ScaleTween.EndTween(gameObject);
			Timer.EndTimers(gameObject);
            ScaleTween.StartTween(gameObject, Vector2.one, new Vector2(2f, 0f), 0.1f,
                ScaleTween.Type.Linear);
        }
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
    }
}
