/*
 * Plays a staggered opening animation on a panel. Open grows the root and each element from zero
 * height while sliding it in from the right, with delays rising per sub-element and per column.
 * Close collapses and slides the root out, and can deactivate it 0.1 s later through a Timer.
 * Elements come from the inspector SubElements list or from columns filled by Add. Init lazily
 * creates the list and records the root's local position, which the root's slides start from or
 * return to.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOpeningAnim : MonoBehaviour {

    public float StartDelay;
    public float FollowUpDelay = .02f;
    public float NewColumnDelay = .04f;
    public GameObject RootElement;
    public List<GameObject> SubElements;
    /// <summary>
    /// Captured once by Init; call UpdateOriginalRootPos if the root is moved later.
    /// </summary>
    public Vector3 OriginalRootPos { get; set; }

    protected List<List<GameObject>> Columns = new List<List<GameObject>>();

    protected float currentTime;
    
    public bool IsOpen { get; protected set; }
    protected bool initialized;

    Timer timer;

    public void Open(bool animateRoot = true)
    {
        Init();

        // Cancels a pending deactivation, so reopening right after Close is not hidden by that
        // timer.
        if (timer != null)
            Destroy(timer);

        if (RootElement != null & animateRoot)
        {
            RootElement.SetActive(true);
            AnimateElement(RootElement, StartDelay);
        }

        IsOpen = true;

        // For example, with StartDelay 0 and a root animation, sub-element 2 starts at 0.1 +
        // 2×0.02 = 0.14 s, and column 1 item 3 starts at 0.1 + 0.04 + 3×0.02 = 0.2 s.
        float openingDelay = StartDelay;
        if (animateRoot)
            openingDelay += .1f;

        for (int i = 0; i < SubElements.Count; i++)
            AnimateElement(SubElements[i], openingDelay + i * FollowUpDelay);

        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
            {
                AnimateElement(Columns[i][j], openingDelay + i * NewColumnDelay + j * FollowUpDelay);
            }
        }
        // The root is activated even when it is not animated.
        if (RootElement != null)
            RootElement.SetActive(true);
    }

    public void Close(bool disableGameObject = false)
    {
        // Child slides are ended before the root collapses.
        for (int i = 0; i < SubElements.Count; i++)
            PositionTween.EndTween(SubElements[i], false);

        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
                PositionTween.EndTween(Columns[i][j], false);
        }

        if (RootElement != null)
        {
            // Over 0.1 s, matching the deactivation timer, the root squashes to zero height and
            // slides 100 units left.
            ScaleTween.StartTween(RootElement, Vector2.one, new Vector2(1, 0), .1f, ScaleTween.Type.Linear);
            PositionTween.StartTween(RootElement, OriginalRootPos, OriginalRootPos + Vector3.left * 100, .1f, PositionTween.Type.Linear);
        }

        IsOpen = false;
        if (disableGameObject)
            timer = Timer.StartTimer(RootElement, .1f, CloseFinished);
    }

    protected void CloseFinished()
    {
        RootElement.SetActive(false);
        timer = null;
    }

    public bool Contains(GameObject element)
    {
        // Init guarantees SubElements is not null before it is searched.
        Init();

        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
            {
                if (Columns[i][j] == element)
                    return true;
            }
        }
        return SubElements.Contains(element);
    }

    public void Add(GameObject element, int column = 0)
    {
        // Duplicates are ignored across all columns and SubElements.
        if (Contains(element))
            return;

        Init();

        // Add(x, 2) on an empty panel creates columns 0, 1 and 2 and puts x in column 2.
        while (Columns.Count <= column)
        {
            Columns.Add(new List<GameObject>());
        }
        Columns[column].Add(element);
    }

    public void Clear()
    {
        Init();

        // Empty columns are kept but add nothing when Open runs.
        SubElements.Clear();
        foreach (List<GameObject> column in Columns)
        {
            column.Clear();
        }
    }

    public virtual void AnimateElement(GameObject element, float delay)
    {
        Vector2 initScale = new Vector2(1, 0);
        // Zero height hides the element until its delayed scale tween begins.
        element.transform.localScale = initScale;
        ScaleTween.StartTween(element, initScale, Vector2.one, .1f, ScaleTween.Type.Linear, delay);

        if (element == RootElement)
            PositionTween.StartTween(element, OriginalRootPos + Vector3.right * 100, OriginalRootPos, .1f, PositionTween.Type.Linear, delay);
        else
        {
            Vector3 pos = element.transform.localPosition;
            // The current local position becomes the end point, and the element starts 30 units to
            // its right; the root instead starts 100 units right of OriginalRootPos.
            PositionTween.StartTween(element, pos + Vector3.right * 30, pos, .1f, PositionTween.Type.Linear, delay);
        }
    }

    protected void Awake()
    {
        
    }

    protected void Init()
    {
        // Runs once, so OriginalRootPos is not overwritten by later calls.
        if (!initialized)
        {
            if (SubElements == null)
                SubElements = new List<GameObject>();

            UpdateOriginalRootPos();

            initialized = true;
        }
    }

    public void UpdateOriginalRootPos()
    {
        if (RootElement != null) 
            OriginalRootPos = RootElement.transform.localPosition;
    }
	
	void Update () {
	
	}
}
