/*
 * Defines one entry of a MenuList. It binds an IMenuListDisplayable to a name text, icon, info
 * text and icon info, and switches between an expanded and a shrunk look. Awake records the
 * resting positions and colors that later calls return to, so it must run before SetExpanded or
 * any color update. Expanded, disabled and locked state all feed UpdateColor, which picks one of
 * three tints and passes it to every element. GetTargetPosition and GetArrowOffset serve
 * ISelectionViewSelectable.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class MenuListItem : MonoBehaviour, ISelectionViewSelectable
{
    /// <summary>
    /// Duration in seconds of every expand and shrink tween on the item.
    /// </summary>
    protected const float ChangePositionTime = 0.08f;

    public IMenuListDisplayable Displayable { get; protected set; }
    [SerializeField]
    protected tk2dTextMesh text;
    public tk2dTextMesh Text
    {
        get
        {
            return text;
        }
    }
    [SerializeField]
    protected tk2dSprite icon;
    [SerializeField]
    protected tk2dBaseSprite background;
    public tk2dSlicedSprite Background
    {
        get
        {
            // Null when the background is not a sliced sprite.
            return background as tk2dSlicedSprite;
        }
    }
    [SerializeField]
    protected tk2dTextMesh infoText;
    public tk2dTextMesh InfoText
    {
        get
        {
            return infoText;
        }
    }
    [SerializeField]
    protected tk2dTextMesh iconInfo;

    public GameObject ExpandableRoot;
    public bool DisplayWhenEmpty;

    public bool ExpandBackgroundDimension;
    public Vector2 ExpandedItemSize;
    public Vector2 ShrinkedItemSize;

    public tk2dBaseSprite boundingSprite;

    public List<GameObject> AdditionalElements;

    public Vector2 ShrinkedBackgroundSize
    {
        get
        {
            // The background stays one unit inside the item on each side: a 100 x 20 item gets a
            // 98 x 18 background.
            return new Vector2(ShrinkedItemSize.x - 2, ShrinkedItemSize.y - 2);
        }
    }
    public Vector2 ExpandedBackgroundSize
    {
        get
        {
            return new Vector2(ExpandedItemSize.x - 2, ExpandedItemSize.y - 2);
        }
    }

    /// <summary>
    /// Items start expanded, so the first SetExpanded(true) snaps into place without animating.
    /// </summary>
    protected bool isExpanded = true;
    public bool IsExpanded
    {
        get
        {
            return isExpanded;
        }
    }

    protected bool isSelected;
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }

    public bool IsSelectable { get; set; }

    public bool IsDisabled { get; protected set; }

    public GameObject IconGO;

    protected bool isLocked;

    protected Vector3 originalIconPos;
    protected Vector3 originalTextPos;
    protected Vector3 originalExpandedContentPos;
    protected List<Color> AdditionalElementsOriginalColor;

    public tk2dSprite GetIcon()
    {
        return icon;
    }

    protected virtual void Awake()
    {
        // Every item starts selectable; SetDisplayable may turn this off for empty entries.
        IsSelectable = true;

        if (icon != null && IconGO == null)
        {
            IconGO = icon.gameObject;
        }

        if (IconGO != null)
        {
            // These resting positions are the targets that the expand, shrink and anchor code
            // moves back to.
            originalIconPos = IconGO.transform.localPosition;
        }

        if (GetExpandableContent() != null)
        {
            originalExpandedContentPos = GetExpandableContent().transform.localPosition;
        }

        if (text != null)
        {
            originalTextPos = text.transform.localPosition;
        }

        if (AdditionalElements.Count > 0)
        {
            AdditionalElementsOriginalColor = new List<Color>();
            foreach (var go in AdditionalElements)
            {
                tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
                tk2dTextMesh textMesh = go.GetComponent<tk2dTextMesh>();
                if (sprite != null)
                {
                    // Original colors are stored in the same order as AdditionalElements so that
                    // UpdateColorBaseElements can scale them later.
                    AdditionalElementsOriginalColor.Add(sprite.color);
                }
                else if (textMesh != null)
                {
                    AdditionalElementsOriginalColor.Add(textMesh.color);
                }
            }
        }
    }

    public virtual void SetDisplayable(IMenuListDisplayable displayable)
    {
        Displayable = displayable;
        // Items marked DisplayWhenEmpty stay visible and selectable with a localized empty label;
        // other items hide and become unselectable when given null.
        if (DisplayWhenEmpty)
        {
            if (Displayable == null && text != null)
                text.text = Utils.LOCA("empty", ELoca.UI);
            if (icon != null)
                icon.gameObject.SetActive(Displayable != null);
            IsSelectable = true;
            if (infoText != null)
                infoText.gameObject.SetActive(Displayable != null);
            if (iconInfo != null)
                iconInfo.gameObject.SetActive(Displayable != null);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(Displayable != null);
            IsSelectable = Displayable != null;
        }

        if (Displayable != null)
        {
            if (text != null)
                text.text = displayable.GetName();
            string icon = displayable.GetIcon();
            if (this.icon != null)
            {
                // An empty icon name hides the icon rather than setting a sprite.
                if (icon != string.Empty)
                {
                    this.icon.SetSprite(icon);
                    this.icon.gameObject.SetActive(true);
                }
                else
                {
                    this.icon.gameObject.SetActive(false);
                }
            }
            if (infoText != null)
            {
                string info = displayable.GetInfoText();
                // An empty info string hides its text mesh instead of showing blank text.
                if (info != string.Empty)
                {
                    infoText.gameObject.SetActive(true);
                    infoText.text = info;
                }
                else
                {
                    infoText.gameObject.SetActive(false);
                }
            }
            if (iconInfo != null)
            {
                string info = displayable.GetIconInfo();
                if (info != string.Empty)
                {
                    iconInfo.gameObject.SetActive(true);
                    iconInfo.text = info;
                }
                else
                {
                    iconInfo.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Turns the item into a plain text entry with no displayable, hiding the icon and info text
    /// and keeping it selectable.
    /// </summary>
    public virtual void SetText(string textValue)
    {
        text.text = textValue;
        Displayable = null;
        if (icon != null)
            icon.gameObject.SetActive(false);
        if (infoText != null)
            infoText.gameObject.SetActive(false);
        gameObject.SetActive(true);
        IsSelectable = true;
    }

    public void SetTextAnchor(TextAnchor anchor)
    {

        // Centered text moves to x 0; every other anchor returns the text to the position recorded
        // in Awake.
        if (anchor == TextAnchor.MiddleCenter)
        {
            text.transform.localPosition = Utils.VectorChangeX(text.transform.localPosition, 0);
        }
        else
        {
            text.transform.localPosition = originalTextPos;
        }
        text.anchor = anchor;
    }

    private GameObject GetExpandableContent()
    {
        // Without an ExpandableRoot, the background is what collapses.
        if (ExpandableRoot != null)
            return ExpandableRoot;
        return background.gameObject;
    }

    public virtual void SetExpanded(bool expanded, bool animate = true)
    {
        // Asking for the current state again skips the animation but still snaps everything to
        // that state below.
        if (isExpanded == expanded)
        {
            animate = false;
        }
        isExpanded = expanded;

        // Tweens run only when the item's own object is active; otherwise the end state is applied
        // at once.
        if (animate && gameObject.activeSelf)
        {
            if (expanded)
            {
                // Expanding grows the content's x scale from 0 to 1 while moving it from its
                // recorded position to zero, and moves the icon from zero back to its recorded
                // spot.
                ScaleTween.StartTween(GetExpandableContent(), new Vector2(0, 1), Vector2.one, ChangePositionTime, ScaleTween.Type.Linear);
                PositionTween.StartTween(GetExpandableContent(), originalExpandedContentPos, Vector3.zero, ChangePositionTime, PositionTween.Type.Linear);
                if (IconGO != null)
                    PositionTween.StartTween(IconGO, Vector3.zero, originalIconPos, ChangePositionTime, PositionTween.Type.Linear);
                if (ExpandBackgroundDimension)
                {
                    DimensionTween.StartTween(background.gameObject, ShrinkedBackgroundSize, ExpandedBackgroundSize, ChangePositionTime, DimensionTween.Type.Linear);
                }
            }
            else
            {
                // Shrinking squashes the content to zero width and moves the icon to the item's
                // origin.
                ScaleTween.StartTween(GetExpandableContent(), Vector2.one, new Vector2(0, 1), ChangePositionTime, ScaleTween.Type.Linear);
                PositionTween.StartTween(GetExpandableContent(), Vector3.zero, originalExpandedContentPos, ChangePositionTime, PositionTween.Type.Linear);
                if (IconGO != null)
                    PositionTween.StartTween(IconGO, IconGO.transform.localPosition, Vector3.zero, ChangePositionTime, PositionTween.Type.Linear);
                if (ExpandBackgroundDimension)
                {
                    DimensionTween.StartTween(background.gameObject, ExpandedBackgroundSize, ShrinkedBackgroundSize, ChangePositionTime, DimensionTween.Type.Linear);
                }
            }
        }
        else if (expanded)
        {
            GetExpandableContent().transform.localScale = Vector3.one;
            GetExpandableContent().transform.localPosition = Vector3.zero;
            if (IconGO != null)
            {
                IconGO.transform.localPosition = originalIconPos;
            }
            if (ExpandBackgroundDimension)
            {
                background.GetComponent<tk2dSlicedSprite>().dimensions = ExpandedBackgroundSize;
            }
        }
        else
        {
            GetExpandableContent().transform.localScale = new Vector3(0, 1, 1);
            if (IconGO != null)
            {
                IconGO.transform.localPosition = Vector3.zero;
            }
            if (ExpandBackgroundDimension)
            {
                background.GetComponent<tk2dSlicedSprite>().dimensions = ShrinkedBackgroundSize;
            }
        }

        // Expanded state changes the tint, so colors are refreshed after every call.
        UpdateColor();
    }

    public tk2dBaseSprite GetBoundingSprite()
    {
        // Falls back to the background when no bounding sprite is set.
        if (boundingSprite != null)
            return boundingSprite;
        return background;
    }

    public virtual Vector3 GetTargetPosition()
    {
        // The world position of the bounding sprite is the selection target.
        return GetBoundingSprite().transform.position;
    }

    public virtual Vector3 GetArrowOffset()
    {
        // No offset by default; subclasses can override.
        return Vector3.zero;
    }

    public virtual void SetDisabled(bool disabled)
    {
        IsDisabled = disabled;
        UpdateColor();
    }

    public virtual void SetLocked(bool isLocked)
    {
        this.isLocked = isLocked;
        UpdateColor();
    }

    public bool UpdateColors = true;
    protected virtual void UpdateColor()
    {
        // With UpdateColors off, this leaves every element's color as it is.
        if (!UpdateColors)
            return;

        // There are three tints. Locked, or shrunk and disabled, gives the darkest. Disabled or
        // shrunk alone gives a dim one. Otherwise everything is Color.gray. Disabled items always
        // give their info text DisabledInfoTextCol.
        if (isLocked || (!isExpanded && IsDisabled))
        {
            if (IsDisabled)
                UpdateColorForElement(infoText, DisabledInfoTextCol);
            else
                UpdateColorForElement(infoText, new Color(.15f, .15f, .15f));
            UpdateColorBaseElements(new Color(.2f, .2f, .2f));
            UpdateColorForElement(text, new Color(.15f, .15f, .15f));
            UpdateColorForElement(background, new Color(.35f, .35f, .35f));
        }
        else if (IsDisabled || !isExpanded)
        {
            if (IsDisabled)
                UpdateColorForElement(infoText, DisabledInfoTextCol);
            else
                UpdateColorForElement(infoText, new Color(.3f, .3f, .3f));
            UpdateColorBaseElements(new Color(.3f, .3f, .3f));
            UpdateColorForElement(text, new Color(.3f, .3f, .3f));
            UpdateColorForElement(background, Color.gray);
        }
        else
        {
            UpdateColorForElement(infoText, Color.gray);
            UpdateColorBaseElements(Color.gray);
            UpdateColorForElement(text, Color.gray);
            UpdateColorForElement(background, Color.gray);
        }
    }

    protected virtual void UpdateColorBaseElements(Color color)
    {
        UpdateColorForElement(icon, color);
        UpdateColorForElement(iconInfo, color);
        for (int i = 0; i < AdditionalElements.Count; i++ )
        {
            // Additional elements keep their own hue: the tint times the original color times 2.
            // Color.gray therefore returns each element's original RGB, and the 0.3 tint turns a
            // red channel of 1 into 0.6.
            UpdateColorForElement(AdditionalElements[i].GetComponent<tk2dBaseSprite>(), color * AdditionalElementsOriginalColor[i] * 2);
            UpdateColorForElement(AdditionalElements[i].GetComponent<tk2dTextMesh>(), color * AdditionalElementsOriginalColor[i] * 2);
        }
    }

    /// <summary>
    /// Info text color for disabled items, used in both of the darker tints.
    /// </summary>
    public Color DisabledInfoTextCol = new Color(.3f, .3f, .3f);

    protected virtual void UpdateColorForElement(MonoBehaviour element, Color color)
    {
        if (element == null)
        {
            return;
        }

        // tk2dTextMesh is checked first; other tk2dBaseSprite elements get the color through the
        // sprite branch.
        if (element is tk2dTextMesh)
        {
            ((tk2dTextMesh)element).color = color;
        }
        else if (element is tk2dBaseSprite)
        {
            ((tk2dBaseSprite)element).color = color;
        }

        // Any tint other than Color.gray registers the object with ColorTweenOverwriter; returning
        // to gray disables that entry again.
        if (color != Color.gray)
        {
            ColorTweenOverwriter.Add(element.gameObject);
        }
        else
        {
            ColorTweenOverwriter.Disable(element.gameObject);
        }
    }
}
