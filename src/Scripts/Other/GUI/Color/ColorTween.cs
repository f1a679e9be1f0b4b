/*
 * Tweens the color of a tk2d sprite or text mesh on the same GameObject over time, and allows
 * several ColorTween components per object, ranked by priority. The static StartTween picks or
 * adds a component and calls Init, which either starts the tween at once or appends it to that
 * component's queue. Update interpolates between start and end colors by tween type, and EndTween
 * snaps to a final color, then starts the next queued tween or disables the component. SetColor
 * lets only the highest-priority enabled tween write the color. An enabled ColorTweenOverwriter
 * shifts start and end colors relative to its recorded origin color.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorTween : MonoBehaviour
{
    public ColorTweenData TweenData;

    /// <summary>
    /// Tweens waiting to run after the current one; EndTween takes them from the front.
    /// </summary>
    public List<ColorTweenData> QueuedTweens;

    private ColorTweenData currentTween;

    public ColorTweenData CurrentTween { get { return currentTween; } }

    /// <summary>
    /// Seconds elapsed in the current tween, counted from the end of its delay.
    /// </summary>
    public float DTimeAcc { get; set; }

    /// <summary>
    /// Fallback color for EndTween with resetColor when there is no enabled overwriter; Awake sets
    /// it to gray.
    /// </summary>
    private Color originColor;
    private tk2dBaseSprite sprite;
    private tk2dTextMesh text;
    /// <summary>
    /// Remaining delay of the current tween; while it is above zero, Update only counts it down.
    /// </summary>
    private float currentDelay;

    /// <summary>
    /// Queued tweens wait behind whatever tween this component is already running, while non-queued
    /// ones replace it immediately. The component is enabled in both cases.
    /// </summary>
    public void Init(Color startColor, Color endColor, float duration, Type type = Type.Linear, float delay = 0, int priority = 0, bool queued = false)
    {
        ColorTweenData tweenData = new ColorTweenData();
        tweenData.endColor = endColor;
        tweenData.startColor = startColor;
        tweenData.duration = duration;
        tweenData.type = type;
        tweenData.delay = delay;
        tweenData.priority = priority;

        if (queued)
        {
            if (QueuedTweens == null)
                QueuedTweens = new List<ColorTweenData>();
            QueuedTweens.Add(tweenData);
        }
        else
        {
            SetCurrentTween(tweenData);
        }

        enabled = true;
    }
    /// <summary>
    /// Restarts the clock. With no delay the start color is applied now; otherwise the delay
    /// countdown in Update applies it later.
    /// </summary>
    protected void SetCurrentTween(ColorTweenData tween)
    {
        currentTween = tween;
        DTimeAcc = 0;
        if (tween.delay == 0)
        {
            SetColor(GetStartColor());
            currentDelay = 0;
        }
        else
        {
            currentDelay = tween.delay;
        }
    }

    /// <summary>
    /// Without resetColor, pulse types finish on their start color because they return there, and
    /// the other types finish on their end color. clearQueuedTweens empties the queue first, so the
    /// component disables instead of starting the next tween.
    /// </summary>
    public void EndTween(bool resetColor = false, bool clearQueuedTweens = false)
    {
        if (resetColor)
        {
            ColorTweenOverwriter cto = gameObject.GetComponent<ColorTweenOverwriter>();
            if (cto != null && cto.IsEnabled)
                SetColor(cto.OriginColor);
            else
                SetColor(originColor);
        }
        else
        {
            if (currentTween.type == Type.PulseEndless || currentTween.type == Type.PulseOnce)
                SetColor(currentTween.startColor);
            else
                SetColor(currentTween.endColor);
        }

        if (QueuedTweens != null && clearQueuedTweens)
        {
            QueuedTweens.Clear();
        }

        // The next queued tween starts in this same call, so there is no frame without an active
        // tween between the two.
        if (QueuedTweens != null && QueuedTweens.Count > 0)
        {
            SetCurrentTween(QueuedTweens[0]);
            QueuedTweens.RemoveAt(0);
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// A TweenData set in the inspector starts playing as soon as the component wakes.
    /// </summary>
    void Awake()
    {
        sprite = GetComponent<tk2dBaseSprite>();
        text = gameObject.GetComponent<tk2dTextMesh>();
        originColor = Color.gray;

        if (TweenData != null)
        {
            SetCurrentTween(TweenData);
            SetColor(GetStartColor());
        }
    }

    /// <summary>
    /// With an enabled overwriter, tween colors are read as offsets from gray and applied to the
    /// overwriter's origin color. Example: start white, end gray, origin red (1,0,0,1). The start
    /// is brighter, so the start becomes white - gray + red = (1.5,0.5,0.5,1). Otherwise the origin
    /// color itself is the start.
    /// </summary>
    private Color GetStartColor()
    {
        ColorTweenOverwriter cto = gameObject.GetComponent<ColorTweenOverwriter>();
        if (cto != null && cto.IsEnabled)
        {
            if (!cto.OverwriteTargetColor && GetColorBrightness(currentTween.startColor) > GetColorBrightness(currentTween.endColor))
                return currentTween.startColor - Color.gray + cto.OriginColor;

            return cto.OriginColor;
        }

        return currentTween.startColor;
    }
    /// <summary>
    /// Mirrors GetStartColor. An overwriting target color wins. If the tween darkens, it ends at
    /// the origin color; otherwise it ends at the end color shifted from gray onto the origin.
    /// </summary>
    private Color GetEndColor()
    {
        ColorTweenOverwriter cto = gameObject.GetComponent<ColorTweenOverwriter>();
        if (cto != null && cto.IsEnabled)
        {
            if (cto.OverwriteTargetColor)
                return cto.TargetColor;

            if (GetColorBrightness(currentTween.startColor) > GetColorBrightness(currentTween.endColor))
                return cto.OriginColor;

            return currentTween.endColor - Color.gray + cto.OriginColor;
        }

        return currentTween.endColor;

    }

    /// <summary>
    /// Plain average of red, green and blue; alpha is ignored.
    /// </summary>
    private float GetColorBrightness(Color color)
    {
        return (color.r + color.g + color.b) / 3.0f;
    }

    private void Update()
    {

        // When the delay runs out, the raw start color is set and the tween does not advance that
        // frame.
        if (currentDelay > 0)
        {
            currentDelay -= Time.deltaTime;
            if (currentDelay <= 0)
            {
                SetColor(currentTween.startColor);
            }
            return;
        }

        DTimeAcc += Time.deltaTime;

        float t;
        // Start and end colors are recomputed every frame, so changes to the overwriter take
        // effect mid-tween.
        Color startColor = GetStartColor();
        Color endColor = GetEndColor();

        switch (currentTween.type)
        {
            case Type.Linear:
                // Color.Lerp clamps its factor to [0,1], so the frame that overshoots the duration
                // sets exactly the end color before CheckEndTween ends the tween.
                SetColor(Color.Lerp(startColor, endColor, DTimeAcc / currentTween.duration));
                CheckEndTween();
                break;
            case Type.PulseOnce:
                // Moves from start to end in the first half and back in the second; at t=0.75 the
                // factor on the way back is 0.5.
                t = DTimeAcc / currentTween.duration;
                if (t < 0.5f)
                {
                    SetColor(Color.Lerp(startColor, endColor, t * 2));
                }
                else
                {
                    SetColor(Color.Lerp(endColor, startColor, (t - 0.5f) * 2));
                }
                CheckEndTween();

                break;
            case Type.PulseEndless:
                // Cosine wave whose period is the duration: factor 0 at the start, 1 at half a
                // period and 0 again after a full period. It never ends on its own; only EndTween
                // stops it.
                t = (float)((0.5f - 0.5f * Mathf.Cos((DTimeAcc / currentTween.duration) * Mathf.PI * 2)));
                SetColor(Color.Lerp(startColor, endColor, t));
                break;
            case Type.Accelerate:
                // Squared progress: halfway through the duration, the color is only a quarter of
                // the way to the end.
                t = Mathf.Pow(DTimeAcc / currentTween.duration, 2);
                SetColor(Color.Lerp(startColor, endColor, t));
                CheckEndTween();
                break;
        }
    }

    private void CheckEndTween()
    {
        if (DTimeAcc >= currentTween.duration)
            EndTween();
    }

    /// <summary>
    /// A tween writes nothing while another enabled tween on the same object has a strictly higher
    /// priority. Equal priorities both write, and whichever updates last that frame wins.
    /// </summary>
    private void SetColor(Color color)
    {
        // Does a tween with higher priority exist?
        ColorTween[] tweens = this.gameObject.GetComponents<ColorTween>();
        foreach (ColorTween tween in tweens)
        {
            if (tween != this && tween.enabled && tween.CurrentTween.priority > CurrentTween.priority)
                return;
        }

        if (sprite != null)
            sprite.color = color;
        if (text != null)
            text.color = color;
    }

    #region Static Methods
    /// <summary>
    /// Same as StartTween, but appends the tween to the chosen component's queue.
    /// </summary>
    static public void QueueTween(GameObject gameObject, Color startColor, Color endColor, float duration, Type type = Type.Linear, float delay = 0f, bool recursive = false, int priority = 0)
    {
        StartTween(gameObject, startColor, endColor, duration, type, delay, recursive, priority, true);
    }

    static public void StartTween(GameObject gameObject, Color startColor, Color endColor, float duration, Type type = Type.Linear, float delay = 0f, bool recursive = false, int priority = 0, bool queued = false)
    {
        if (gameObject == null)
            return;

        tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
        tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();

        // Children are handled first with the same arguments, recursing through the whole
        // hierarchy.
        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                StartTween(child.gameObject, startColor, endColor, duration, type, delay, true, priority, queued);
            }
        }

        // Objects with neither a sprite nor a text mesh get no component.
        if (sprite != null || text != null)
        {
            ColorTween[] tweens = gameObject.GetComponents<ColorTween>();

            // Search for a tween that is currently not [enabled] or has the same priority
            ColorTween tween = null;
            foreach(ColorTween t in tweens)
            {
                if (!t.enabled || t.currentTween.priority == priority)
                {
                    tween = t;
                    break;
                }
            }

            // otherwise add a new tween
            if (tween == null)
            {
                tween = gameObject.AddComponent<ColorTween>();
            }

            tween.Init(startColor, endColor, duration, type, delay, priority, queued);
        }
    }

    /// <summary>
    /// Ends every enabled tween whose priority is at most the given one and clears its queue;
    /// higher-priority tweens keep running.
    /// </summary>
    static public void EndTween(GameObject gameObject, bool resetColor = false, bool recursive = false, int priority = 0)
    {
        ColorTween[] tweens = gameObject.GetComponents<ColorTween>();
        foreach (ColorTween tween in tweens)
        {
            if (tween != null && tween.enabled && priority >= tween.currentTween.priority)
            {
                tween.EndTween(resetColor, true);
            }
        }

        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                EndTween(child.gameObject, resetColor, true, priority);
            }
        }
    }

    /// <summary>
    /// Tweens alpha from 1 to 0 while keeping the current RGB, read from the sprite if there is
    /// one, else from the text. Uses priority 0 and the Linear type.
    /// </summary>
    static public void FadeOut(GameObject gameObject, float duration, bool recursive)
    {
        Color startColor = new Color(), endColor = new Color();

        tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
        tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();

        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                FadeOut(child.gameObject, duration, recursive);
            }
        }

        if (sprite != null || text != null)
        {
            if (sprite != null)
                startColor = sprite.color;
            else if(text != null)
                startColor = text.color;

            endColor = startColor;
            endColor.a = 0;
            startColor.a = 1;

            StartTween(gameObject, startColor, endColor, duration);
        }
    }

    /// <summary>
    /// Works like FadeOut in reverse, except that a zero duration sets alpha to 1 at once without
    /// starting a tween.
    /// </summary>
    static public void Fadein(GameObject gameObject, float duration, bool recursive)
    {
        Color startColor = new Color(), endColor = new Color();

        tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
        tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();

        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                Fadein(child.gameObject, duration, recursive);
            }
        }

        if (sprite != null || text != null)
        {

            if (duration == 0)
            {
                if (sprite != null)
                {
                    sprite.color = Utils.ColorChangeAlpha(sprite.color, 1f);
                }
                else if (text != null)
                {
                    text.color = Utils.ColorChangeAlpha(text.color, 1f);
                }
            }
            else
            {
                if (sprite != null)
                    startColor = sprite.color;
                else if (text != null)
                    startColor = text.color;

                endColor = startColor;
                endColor.a = 1;
                startColor.a = 0;

                StartTween(gameObject, startColor, endColor, duration);
            }
        }
    }
    #endregion

    /// <summary>
    /// Both colors default to gray, which acts as the neutral offset when an overwriter shifts
    /// colors.
    /// </summary>
    [System.Serializable]
    public class ColorTweenData
    {
        public Color startColor = Color.gray;
        public Color endColor = Color.gray;
        public float duration;
        public Type type;
        public float delay;
        public int priority;
    }

    public enum Type
    {
        Linear,
        PulseOnce,
        PulseEndless,
        Accelerate
    }
}
