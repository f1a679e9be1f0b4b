/*
 * Turns a GameObject about its local z axis from one angle in degrees to another over time, with
 * an optional first-in first-out queue of tweens to play afterwards. StartTween, QueueTween or
 * Init build a RotationTweenData and either make it current through SetCurrentTween or append it
 * to QueuedTweens, and Init enables the component so Update runs. Update counts down any delay,
 * then advances dTimeAcc and sets the rotation from the eased progress for the tween's Type.
 * Finite types call EndTween when the duration is reached, which snaps to the end angle and starts
 * the next queued tween or disables the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RotationTween : MonoBehaviour
{
	/// <summary>
	/// Enables the component before deciding where the tween goes; a queued tween waits in
	/// QueuedTweens, while an unqueued one replaces the current tween at once and leaves the queue
	/// to play after it.
	/// </summary>
	public void Init(float startRotation, float endRotation, float duration, RotationTween.Type type = RotationTween.Type.Linear, float delay = 0f, bool queued = false)
	{
		RotationTween.RotationTweenData rotationTweenData = new RotationTween.RotationTweenData();
		rotationTweenData.endRotation = endRotation;
		rotationTweenData.startRotation = startRotation;
		rotationTweenData.duration = duration;
		rotationTweenData.type = type;
		rotationTweenData.delay = delay;
		this.enabled = true;
		if (queued)
		{
			if (this.QueuedTweens == null)
			{
				this.QueuedTweens = new List<RotationTween.RotationTweenData>();
			}
			this.QueuedTweens.Add(rotationTweenData);
			return;
		}
		this.SetCurrentTween(rotationTweenData);
	}

	protected void SetCurrentTween(RotationTween.RotationTweenData tween)
	{
		this.currentTween = tween;
		this.dTimeAcc = 0f;
		// Only rotation about z is written, so any x or y rotation on the transform becomes 0; a
		// zero delay snaps to the start angle now, otherwise Update does it when the delay runs
		// out.
		if (tween.delay == 0f)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, tween.startRotation);
			this.currentDelay = 0f;
			return;
		}
		this.currentDelay = tween.delay;
	}

	/// <summary>
	/// Every type, Endless included, finishes on endRotation; resetRotation instead uses
	/// originalRotation, which Awake sets to 0 degrees.
	/// </summary>
	public void EndTween(bool resetRotation = false)
	{
		if (resetRotation)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, this.originalRotation);
		}
		else
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, this.currentTween.endRotation);
		}
		// The front of the queue becomes current before it is removed, keeping first-in first-out
		// order and leaving the component enabled.
		if (this.QueuedTweens != null && this.QueuedTweens.Count > 0)
		{
			this.SetCurrentTween(this.QueuedTweens[0]);
			this.QueuedTweens.RemoveAt(0);
			return;
		}
		this.enabled = false;
	}

	public RotationTween.RotationTweenData CurrentTween
	{
		get
		{
			return this.currentTween;
		}
	}

	private void Awake()
	{
		this.originalRotation = 0f;
		// TweenData set before Awake, for example in the Inspector, starts immediately.
		if (this.TweenData != null)
		{
			this.SetCurrentTween(this.TweenData);
		}
	}

	private void Start()
	{
	}

	private void OnDisable()
	{
		// Ends the tween when the component is disabled, but the static EndTween acts only while
		// enabled still reads true.
		RotationTween.EndTween(base.gameObject, false);
	}

	private void Update()
	{
		// No elapsed time accrues during the delay; the frame it expires snaps to the start angle
		// and drops the leftover, so turning starts on the next frame.
		if (this.currentDelay > 0f)
		{
			this.currentDelay -= Time.deltaTime;
			if (this.currentDelay <= 0f)
			{
				base.transform.localRotation = Quaternion.Euler(0f, 0f, this.currentTween.startRotation);
			}
			return;
		}
		this.dTimeAcc += Time.deltaTime;
		switch (this.currentTween.type)
		{
		case RotationTween.Type.Linear:
			// Mathf.Lerp clamps progress to 0..1, so an overshooting frame sets exactly
			// endRotation before EndTween runs.
			base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, this.dTimeAcc / this.currentTween.duration));
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		case RotationTween.Type.Accelerated:
		{
			// Squared progress gives a slow start: at p = 0.5 the blend is 0.25.
			float easedProgress = Mathf.Pow(this.dTimeAcc / this.currentTween.duration, 2f);
			base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, easedProgress));
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		}
		case RotationTween.Type.Decelerated:
		{
			// Cubic ease-out: 1 - (1 - p)^3 gives 0.875 at p = 0.5, so most of the turn happens
			// early.
			float easedProgress = 1f - Mathf.Pow(1f - this.dTimeAcc / this.currentTween.duration, 3f);
			base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, easedProgress));
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		}
		case RotationTween.Type.Endless:
			base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, this.dTimeAcc / this.currentTween.duration));
			// Subtracting the duration instead of zeroing keeps the overshoot so cycles stay in
			// time: with start 0, end 360 and duration 2, elapsed 2.1 becomes 0.1. The wrapping
			// frame shows endRotation and the next one restarts from startRotation.
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.dTimeAcc -= this.CurrentTween.duration;
				return;
			}
			break;
		default:
			return;
		}
	}

	public static void QueueTween(GameObject gameObject, float startRotation, float endRotation, float duration, RotationTween.Type type = RotationTween.Type.Linear, float delay = 0f)
	{
		RotationTween rotationTween = gameObject.GetComponent<RotationTween>();
		if (rotationTween == null)
		{
			rotationTween = gameObject.AddComponent<RotationTween>();
		}
		rotationTween.Init(startRotation, endRotation, duration, type, delay, true);
	}

	/// <summary>
	/// Reuses a RotationTween already on the object or adds one, then replaces its current tween at
	/// once.
	/// </summary>
	public static void StartTween(GameObject gameObject, float startRotation, float endRotation, float duration, RotationTween.Type type = RotationTween.Type.Linear, float delay = 0f)
	{
		RotationTween rotationTween = gameObject.GetComponent<RotationTween>();
		if (rotationTween == null)
		{
			rotationTween = gameObject.AddComponent<RotationTween>();
		}
		rotationTween.Init(startRotation, endRotation, duration, type, delay, false);
	}

	/// <summary>
	/// The flag is passed on as resetRotation; nothing happens if the object has no RotationTween
	/// or it is disabled.
	/// </summary>
	public static void EndTween(GameObject gameObject, bool resetScale = false)
	{
		RotationTween rotationTween = gameObject.GetComponent<RotationTween>();
		if (rotationTween != null && rotationTween.enabled)
		{
			rotationTween.EndTween(resetScale);
		}
	}

	public RotationTween.RotationTweenData TweenData;

	public List<RotationTween.RotationTweenData> QueuedTweens;

	private RotationTween.RotationTweenData currentTween;

	/// <summary>
	/// Angle in degrees used by EndTween(true); only Awake sets it, to 0.
	/// </summary>
	private float originalRotation;

	/// <summary>
	/// Seconds into the current tween, excluding delay; Endless wraps it back by one duration per
	/// cycle.
	/// </summary>
	private float dTimeAcc;

	private float currentDelay;

	public enum Type
	{
		Linear,
		Accelerated,
		Decelerated,
		Endless
	}

	[Serializable]
	public class RotationTweenData
	{
		public float startRotation;

		public float endRotation;

		public float duration;

		public RotationTween.Type type;

		public float delay;
	}
}
