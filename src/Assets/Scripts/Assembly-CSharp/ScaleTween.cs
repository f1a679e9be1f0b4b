/*
 * Animates a GameObject's local scale between two sizes over time, with an optional first-in
 * first-out queue of tweens that follow. StartTween, QueueTween or Init build a ScaleTweenData
 * with z fixed at 1 and either make it current through SetCurrentTween or add it to QueuedTweens;
 * Init enables the component so Update runs. Update counts down any delay, then advances dTimeAcc
 * and applies the curve for the tween's Type. Finite types call EndTween at the end of the
 * duration, which snaps to the final scale and starts the next queued tween or disables the
 * component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScaleTween : MonoBehaviour
{
	public void Init(Vector2 startScale, Vector2 endScale, float duration, ScaleTween.Type type = ScaleTween.Type.Linear, float delay = 0f, bool queued = false)
	{
		ScaleTween.ScaleTweenData scaleTweenData = new ScaleTween.ScaleTweenData();
		scaleTweenData.endScale = endScale;
		// The Vector2 arguments become Vector3 with z = 0, so z is forced to 1 to leave depth
		// unscaled rather than flattened; (2, 3) is stored as (2, 3, 1). Data assigned straight to
		// TweenData keeps whatever z it was given.
		scaleTweenData.endScale.z = 1f;
		scaleTweenData.startScale = startScale;
		scaleTweenData.startScale.z = 1f;
		scaleTweenData.duration = duration;
		scaleTweenData.type = type;
		scaleTweenData.delay = delay;
		// Enabled before queuing, so Update runs on both paths; an unqueued tween replaces the
		// current one and leaves the queue to play afterwards.
		this.enabled = true;
		if (queued)
		{
			if (this.QueuedTweens == null)
			{
				this.QueuedTweens = new List<ScaleTween.ScaleTweenData>();
			}
			this.QueuedTweens.Add(scaleTweenData);
			return;
		}
		this.SetCurrentTween(scaleTweenData);
	}

	protected void SetCurrentTween(ScaleTween.ScaleTweenData tween)
	{
		this.currentTween = tween;
		this.dTimeAcc = 0f;
		// A zero delay applies the start scale now; any other delay leaves the scale as it is
		// until Update's countdown ends.
		if (tween.delay == 0f)
		{
			base.transform.localScale = tween.startScale;
			this.currentDelay = 0f;
			return;
		}
		this.currentDelay = tween.delay;
	}

	public void EndTween(bool resetScale = false)
	{
		// resetScale goes to originScale, which Awake sets to Vector3.one; the pulse types end on
		// startScale because their curves return there, and Linear, Accelerated and Decelerated
		// end on endScale.
		if (resetScale)
		{
			base.transform.localScale = this.originScale;
		}
		else if (this.currentTween.type == ScaleTween.Type.PulseEndless || this.currentTween.type == ScaleTween.Type.PulseOnce)
		{
			base.transform.localScale = this.currentTween.startScale;
		}
		else
		{
			base.transform.localScale = this.currentTween.endScale;
		}
		// The front of the queue becomes current before it is removed, and the component stays
		// enabled for it.
		if (this.QueuedTweens != null && this.QueuedTweens.Count > 0)
		{
			this.SetCurrentTween(this.QueuedTweens[0]);
			this.QueuedTweens.RemoveAt(0);
			return;
		}
		this.enabled = false;
	}

	public ScaleTween.ScaleTweenData CurrentTween
	{
		get
		{
			return this.currentTween;
		}
	}

	private void Awake()
	{
		this.originScale = Vector3.one;
		// A TweenData filled in before Awake, for example in the Inspector, starts at once.
		if (this.TweenData != null)
		{
			this.SetCurrentTween(this.TweenData);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		// While delayed, dTimeAcc does not grow; on expiry the start scale is applied and the
		// overshoot is dropped, so scaling begins on the next frame.
		if (this.currentDelay > 0f)
		{
			this.currentDelay -= Time.deltaTime;
			if (this.currentDelay <= 0f)
			{
				base.transform.localScale = this.currentTween.startScale;
			}
			return;
		}
		this.dTimeAcc += Time.deltaTime;
		switch (this.currentTween.type)
		{
		case ScaleTween.Type.Linear:
			// Vector3.Lerp clamps progress to 0..1, so the final frame lands exactly on endScale
			// before EndTween runs.
			base.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, this.dTimeAcc / this.currentTween.duration);
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		case ScaleTween.Type.PulseOnce:
		{
			float progress = this.dTimeAcc / this.currentTween.duration;
			// Grows toward endScale over the first half and shrinks back over the second; at p =
			// 0.25 the blend toward endScale is 0.5.
			if (progress < 0.5f)
			{
				base.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, progress * 2f);
			}
			else
			{
				base.transform.localScale = Vector3.Lerp(this.currentTween.endScale, this.currentTween.startScale, (progress - 0.5f) * 2f);
			}
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		}
		case ScaleTween.Type.PulseEndless:
		{
			// 0.5 - 0.5 cos(2π t / duration) goes 0, 1, 0 over each duration and never reaches an
			// end check, so it pulses until EndTween is called.
			float pulseFactor = 0.5f - 0.5f * Mathf.Cos(this.dTimeAcc / this.currentTween.duration * 3.1415927f * 2f);
			base.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, pulseFactor);
			return;
		}
		case ScaleTween.Type.Accelerated:
		{
			// Squared progress eases in: the blend is 0.25 at p = 0.5.
			float acceleratedProgress = Mathf.Pow(this.dTimeAcc / this.currentTween.duration, 2f);
			base.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, acceleratedProgress);
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
				return;
			}
			break;
		}
		case ScaleTween.Type.Decelerated:
		{
			// Cubic ease-out: the blend is 0.875 at p = 0.5, so most of the change happens early.
			float deceleratedProgress = 1f - Mathf.Pow(1f - this.dTimeAcc / this.currentTween.duration, 3f);
			base.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, deceleratedProgress);
			if (this.dTimeAcc >= this.currentTween.duration)
			{
				this.EndTween(false);
			}
			break;
		}
		default:
			return;
		}
	}

	public static void QueueTween(GameObject gameObject, Vector2 startScale, Vector2 endScale, float duration, ScaleTween.Type type = ScaleTween.Type.Linear, float delay = 0f)
	{
		ScaleTween scaleTween = gameObject.GetComponent<ScaleTween>();
		if (scaleTween == null)
		{
			scaleTween = gameObject.AddComponent<ScaleTween>();
		}
		scaleTween.Init(startScale, endScale, duration, type, delay, true);
	}

	public static void StartTween(GameObject gameObject, Vector2 startScale, Vector2 endScale, float duration, ScaleTween.Type type = ScaleTween.Type.Linear, float delay = 0f)
	{
		ScaleTween scaleTween = gameObject.GetComponent<ScaleTween>();
		if (scaleTween == null)
		{
			scaleTween = gameObject.AddComponent<ScaleTween>();
		}
		scaleTween.Init(startScale, endScale, duration, type, delay, false);
	}

	/// <summary>
	/// Does nothing when the object has no ScaleTween or it is disabled.
	/// </summary>
	public static void EndTween(GameObject gameObject, bool resetScale = false)
	{
		ScaleTween scaleTween = gameObject.GetComponent<ScaleTween>();
		if (scaleTween != null && scaleTween.enabled)
		{
			scaleTween.EndTween(resetScale);
		}
	}

	public ScaleTween.ScaleTweenData TweenData;

	public List<ScaleTween.ScaleTweenData> QueuedTweens;

	private ScaleTween.ScaleTweenData currentTween;

	/// <summary>
	/// Scale used by EndTween(true); only Awake sets it, to Vector3.one.
	/// </summary>
	private Vector3 originScale;

	/// <summary>
	/// Seconds into the current tween, excluding delay; divided by duration to get progress.
	/// </summary>
	private float dTimeAcc;

	private float currentDelay;

	public enum Type
	{
		Linear,
		PulseOnce,
		PulseEndless,
		Accelerated,
		Decelerated
	}

	[Serializable]
	public class ScaleTweenData
	{
		public Vector3 startScale;

		public Vector3 endScale;

		public float duration;

		public ScaleTween.Type type;

		public float delay;
	}
}
