/*
 * Records the current color of a tk2d sprite or text mesh as an origin color. While IsEnabled is
 * true, ColorTween builds its tween colors around that origin, and it can optionally force a fixed
 * end color. The static helpers add or refresh the component, or switch it off, on an object and
 * optionally its whole hierarchy.
 */
using UnityEngine;

[System.Serializable]
public class ColorTweenOverwriter : MonoBehaviour
{
    public bool OverwriteTargetColor;
    public Color TargetColor;
    public Color OriginColor { get; set; }
    public bool IsEnabled { get; set; }

    private tk2dBaseSprite sprite;
    private tk2dTextMesh text;

    void Awake()
    {
        sprite = GetComponent<tk2dBaseSprite>();
        text = gameObject.GetComponent<tk2dTextMesh>();

        UpdateOriginColor();
        IsEnabled = true;
    }

    public void UpdateOriginColor()
    {
        if (sprite != null)
            OriginColor = sprite.color;
        else if (text != null)
            OriginColor = text.color;
    }

    private void Update()
    {

    }

    /// <summary>
    /// An existing component has its origin color re-read and is re-enabled; a new one does both in
    /// Awake.
    /// </summary>
    static public void Add(GameObject obj, bool recursive = false)
    {
        ColorTweenOverwriter cto = obj.GetComponent<ColorTweenOverwriter>();
        if (cto == null)
        {
            cto = obj.AddComponent<ColorTweenOverwriter>();
        }
        else
        {
            cto.UpdateOriginColor();
            cto.IsEnabled = true;
        }

        if (recursive)
        {
            foreach (Transform child in obj.transform)
            {
                ColorTweenOverwriter.Add(child.gameObject, true);
            }
        }
    }

    /// <summary>
    /// Only clears IsEnabled. The component stays in place, and ColorTween ignores it until Add is
    /// called again.
    /// </summary>
    static public void Disable(GameObject obj, bool recursive = false)
    {
        ColorTweenOverwriter cto = obj.GetComponent<ColorTweenOverwriter>();
        if (cto != null)
        {
            cto.IsEnabled = false;
        }

        if (recursive)
        {
            foreach (Transform child in obj.transform)
            {
                ColorTweenOverwriter.Disable(child.gameObject, true);
            }
        }
    }
}
