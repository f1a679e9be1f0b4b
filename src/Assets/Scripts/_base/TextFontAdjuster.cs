/*
 * Switches a tk2d text mesh between the small and normal fonts so its estimated width fits
 * CurrentMaxWidth, rechecking only when the text or the limit changes.
 */
using UnityEngine;
using System;

public class TextFontAdjuster : MonoBehaviour {

    public int MaxWidth;
    public int OriginalMaxWidth { get; set; }
    public int CurrentMaxWidth { get; set; }

    tk2dTextMesh text;

    string lastCheckedString = String.Empty;
    int lastCheckedMaxWidth;
    
    void Awake()
    {
        // OriginalMaxWidth keeps the inspector value while CurrentMaxWidth may change at runtime.
        OriginalMaxWidth = MaxWidth;
        CurrentMaxWidth = MaxWidth;
        text = GetComponent<tk2dTextMesh>();
    }

	void Update () {
        UpdateFont();
	}

    public void UpdateFont()
    {
        if (lastCheckedString != text.text || lastCheckedMaxWidth != CurrentMaxWidth)
        {
            if (text.GetEstimatedMeshBoundsForString(text.text).size.x > CurrentMaxWidth)
            {
                if (text.font != Prefabs.Instance.SmallFont)
                {
                    text.font = Prefabs.Instance.SmallFont;
                }
            }
            else    // check if we can switch back to normal size
            {
                if (text.font != Prefabs.Instance.NormalFont)
                {
                    text.font = Prefabs.Instance.NormalFont;
                    // The cache is still stale at this point, so the recursive check re-measures
                    // with the normal font and drops back to the small font if the text now
                    // overflows.
                    UpdateFont();
                }
            }

            lastCheckedString = text.text;
            lastCheckedMaxWidth = CurrentMaxWidth;
        }
    }
}
