/*
 * Tweens the dimensions of a tk2dSlicedSprite and/or tk2dTiledSprite on the same GameObject. The
 * static helpers keep one DimensionTween per object and call Init, which either starts a tween at
 * once or appends it to the queue. Update interpolates each frame according to the tween type.
 * EndTween snaps to a final size, then starts the next queued tween or disables the component.
 * Unlike ColorTween, there are no priorities.
 */
using System.Collections.Generic;
using UnityEngine;

public class DimensionTween : MonoBehaviour {
    public DimensionTweenData TweenData;

    public List<DimensionTweenData> QueuedTweens;

    private DimensionTweenData currentTween;

    public DimensionTweenData CurrentTween { get { return currentTween; } }

    /// <summary>
    /// Size restored by EndTween with resetDimension. Awake takes it from the sprite, or uses one
    /// by one when no sprite is found.
    /// </summary>
    private Vector3 originDimension;
    private float dTimeAcc;
    private float currentDelay;
	
    /// <summary>
    /// Queued tweens wait behind the running one, while non-queued ones replace it immediately.
    /// </summary>
    public void Init(Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0f, bool queued = false)
    {
        DimensionTweenData tweenData = new DimensionTweenData();
        tweenData.endDimension = endDimension;
        tweenData.startDimension = startDimension;
        tweenData.duration = duration;
        tweenData.type = type;
        tweenData.delay = delay;

        enabled = true;

        if (queued)
        {
            if (QueuedTweens == null)
                QueuedTweens = new List<DimensionTweenData>();
            QueuedTweens.Add(tweenData);
        }
        else
        {
            SetCurrentTween(tweenData);
        }
    }

    /// <summary>
    /// Writes to both sprite kinds when both are present; with neither present, it does nothing.
    /// </summary>
    protected void SetDimension(Vector2 dimension)
    {
        tk2dSlicedSprite sprite = GetComponent<tk2dSlicedSprite>();
        if (sprite != null)
            sprite.dimensions = dimension;

        tk2dTiledSprite tSprite = GetComponent<tk2dTiledSprite>();
        if (tSprite != null)
            tSprite.dimensions = dimension;
    }

    /// <summary>
    /// Restarts the clock. Without a delay the start size is applied now; otherwise Update applies
    /// it when the delay runs out.
    /// </summary>
    protected void SetCurrentTween(DimensionTweenData tween)
    {
        currentTween = tween;
        dTimeAcc = 0;
        if (tween.delay == 0)
        {
            SetDimension(tween.startDimension);
        }
        else
        {
            currentDelay = tween.delay;
        }
    }

    /// <summary>
    /// Pulse types end on their start size and the others on their end size. The next queued tween,
    /// if any, starts in the same call.
    /// </summary>
    public void EndTween(bool resetDimension = false)
    {
        if (resetDimension)
        {
            SetDimension(originDimension);
        }
        else
        {
            if (currentTween.type == Type.PulseEndless || currentTween.type == Type.PulseOnce)
                SetDimension(currentTween.startDimension);
            else
                SetDimension(currentTween.endDimension);
        }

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
    /// Tiled-sprite dimensions win over sliced ones when both are present, because they are read
    /// last.
    /// </summary>
    void Awake()
    {
        originDimension = Vector2.one;

        tk2dSlicedSprite sprite = GetComponent<tk2dSlicedSprite>();
        if (sprite != null)
            originDimension = sprite.dimensions;

        tk2dTiledSprite tSprite = GetComponent<tk2dTiledSprite>();
        if (tSprite != null)
            originDimension = tSprite.dimensions;

        if (TweenData != null)
            SetCurrentTween(TweenData);
    }

    void Start()
    {

    }

    /// <summary>
    /// Routes through the static EndTween, which acts only while this component reports enabled.
    /// </summary>
    void OnDisable()
    {
        EndTween(gameObject);
    }
    
    void Update()
    {
        // Nothing else happens during the delay, and the frame in which the delay ends only sets
        // the start size.
        if (currentDelay > 0)
        {
            currentDelay -= Time.deltaTime;
            if (currentDelay <= 0)
            {
                SetDimension(currentTween.startDimension);
            }
            return;
        }

        dTimeAcc += Time.deltaTime;
        float t;

        switch (currentTween.type)
        {
            case Type.Linear:
                // Vector2.Lerp clamps its factor, so the frame that passes the duration sets
                // exactly the end size before EndTween runs.
                SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, dTimeAcc / currentTween.duration));
                if (dTimeAcc >= currentTween.duration)
                    this.EndTween();
                break;
            case Type.PulseOnce:
                // The first half grows from start to end and the second half returns. With
                // duration 2 and 1.5 s elapsed, t=0.75 and the factor back toward the start is
                // 0.5.
                t = dTimeAcc / currentTween.duration;
                if (t < 0.5f)
                {
                    SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t * 2));
                }
                else
                {
                    SetDimension(Vector2.Lerp(currentTween.endDimension, currentTween.startDimension, (t - 0.5f) * 2));
                }
                if (dTimeAcc >= currentTween.duration)
                    this.EndTween();
                break;
            case Type.PulseEndless:
                // Cosine wave whose period is the duration, 0 at the start and 1 at half a period;
                // it never ends on its own.
                t = (float)((0.5f - 0.5f * Mathf.Cos((dTimeAcc / currentTween.duration) * Mathf.PI * 2)));
                SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
                break;
            case Type.Accelerated:
                // Squared progress: halfway through, the size is a quarter of the way to the end.
                t = Mathf.Pow(dTimeAcc / currentTween.duration, 2);
                SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
                if (dTimeAcc >= currentTween.duration)
                    this.EndTween();
                break;
            case Type.Decelerated:
                // Cubic ease-out: halfway through, the size is 1-(0.5)^3 = 0.875 of the way to the
                // end.
                t = 1-Mathf.Pow(1-dTimeAcc / currentTween.duration, 3);
                SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
                if (dTimeAcc >= currentTween.duration)
                    this.EndTween();
                break;
        }
    }

    #region Static Methods
    /// <summary>
    /// Reuses the object's DimensionTween or adds one, then queues the tween behind its current
    /// one.
    /// </summary>
    static public void QueueTween(GameObject gameObject, Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0f)
    {
        DimensionTween tween = gameObject.GetComponent<DimensionTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<DimensionTween>();
        }
        tween.Init(startDimension, endDimension, duration, type, delay, true);
    }

    static public void StartTween(GameObject gameObject, Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0f)
    {
        DimensionTween tween = gameObject.GetComponent<DimensionTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<DimensionTween>();
        }
        tween.Init(startDimension, endDimension, duration, type, delay);
    }

    /// <summary>
    /// Does nothing when the object has no DimensionTween or when it is disabled.
    /// </summary>
    static public void EndTween(GameObject gameObject, bool resetDimension = false)
    {
        DimensionTween tween = gameObject.GetComponent<DimensionTween>();
        if (tween != null && tween.enabled)
        {
            tween.EndTween(resetDimension);
        }
    }
    #endregion


    [System.Serializable]
    public class DimensionTweenData
    {
        public Vector2 startDimension;
        public Vector2 endDimension;
        public float duration;
        public Type type;
        public float delay;
    }

    public enum Type
    {
        Linear,
        PulseOnce,
        PulseEndless,
        Accelerated,
        Decelerated
    }
}
