/*
 * Moves a GameObject's local position from a start point to an end point over time, with an
 * optional first-in first-out queue of tweens that play afterwards. StartTween, QueueTween or Init
 * build a PositionTweenData and either make it current through SetCurrentTween or append it to
 * QueuedTweens, and Init enables the component so Unity calls Update. Each frame Update counts
 * down any delay, then advances dTimeAcc and applies the curve for the tween's Type, and finite
 * curves call CheckEnd, which leads to EndTween. EndTween snaps to the final position, then starts
 * the next queued tween or disables the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PositionTween : MonoBehaviour
{
	/// <summary>
	/// Builds a fresh tween record whose jumpOffset stays 0 until JumpOffset is assigned after the
	/// tween becomes current. With queued false the tween replaces the current one at once, but
	/// QueuedTweens is left intact and still plays after it; with queued true the tween is appended
	/// and waits until EndTween takes it from the queue.
	/// </summary>
	public void Init(Vector3 startPosition, Vector3 endPosition, float duration, PositionTween.Type type = PositionTween.Type.Linear, float delay = 0f, bool queued = false)
	{
		PositionTween.PositionTweenData positionTweenData = new PositionTween.PositionTweenData();
		positionTweenData.endPosition = endPosition;
		positionTweenData.startPosition = startPosition;
		positionTweenData.duration = duration;
		positionTweenData.type = type;
		positionTweenData.delay = delay;
		if (queued)
		{
			if (this.QueuedTweens == null)
			{
				this.QueuedTweens = new List<PositionTween.PositionTweenData>();
			}
			this.QueuedTweens.Add(positionTweenData);
		}
		else
		{
			this.SetCurrentTween(positionTweenData);
		}
		// Enabling the component is what lets Update run; EndTween turns it off again when nothing
		// is left to play.
		this.enabled = true;
	}

	/// <summary>
	/// Reads and writes the current tween's record, so a current tween must exist; setting it while
	/// a queued tween is still waiting changes the tween now playing, not the queued one.
	/// </summary>
	public float JumpOffset
	{
		get
		{
			return this.currentTween.jumpOffset;
		}
		set
		{
			this.currentTween.jumpOffset = value;
		}
	}

	protected void SetCurrentTween(PositionTween.PositionTweenData tween)
	{
		this.currentTween = tween;
		// Elapsed time restarts at 0 so each tween's curve begins at progress 0, whatever the
		// previous tween left behind.
		this.dTimeAcc = 0f;
		// Without a delay the object snaps to the start at once; with one, the position stays
		// where it is until Update's countdown reaches zero and snaps it then.
		if (tween.delay == 0f)
		{
			base.transform.localPosition = tween.startPosition;
			this.currentDelay = 0f;
			return;
		}
		this.currentDelay = tween.delay;
	}

	public PositionTween.PositionTweenData CurrentTween
	{
		get
		{
			return this.currentTween;
		}
	}

	/// <summary>
	/// resetPosition sends the object to originPosition, which Awake sets to Vector3.zero;
	/// otherwise Linear, Accelerated and Decelerated finish on endPosition, while PulseOnce,
	/// PulseEndless and Jump, whose curves return to where they began, finish on startPosition.
	/// </summary>
	public void EndTween(bool resetPosition = false)
	{
		if (resetPosition)
		{
			base.transform.localPosition = this.originPosition;
		}
		else if (this.currentTween.type == PositionTween.Type.Linear || this.currentTween.type == PositionTween.Type.Accelerated || this.currentTween.type == PositionTween.Type.Decelerated)
		{
			base.transform.localPosition = this.currentTween.endPosition;
		}
		else
		{
			base.transform.localPosition = this.currentTween.startPosition;
		}
		// Queued tweens play first-in first-out: index 0 becomes current before it is removed, and
		// the component stays enabled for it.
		if (this.QueuedTweens != null && this.QueuedTweens.Count > 0)
		{
			this.SetCurrentTween(this.QueuedTweens[0]);
			this.QueuedTweens.RemoveAt(0);
			return;
		}
		this.enabled = false;
	}

	private void Awake()
	{
		this.originPosition = Vector3.zero;
		// A tween filled in on TweenData, such as one set in the Inspector, starts as soon as the
		// component wakes.
		if (this.TweenData != null)
		{
			this.SetCurrentTween(this.TweenData);
			// Snaps to the start even when the tween has a delay, which SetCurrentTween alone
			// would not do.
			base.transform.localPosition = this.TweenData.startPosition;
		}
	}

	private void Start()
	{
	}

	private void OnDisable()
	{
		// An endless pulse is left where it is rather than snapped; any other tween is handed to
		// the static EndTween, which acts only if the component still reports itself enabled.
		if (this.currentTween != null && this.currentTween.type != PositionTween.Type.PulseEndless)
		{
			PositionTween.EndTween(base.gameObject, false);
		}
	}

	private void Update()
	{
		// No time is added to dTimeAcc during the delay; on the frame the delay runs out the
		// object snaps to the start and any overshoot is dropped, so motion begins on the next
		// frame.
		if (this.currentDelay > 0f)
		{
			this.currentDelay -= Time.deltaTime;
			if (this.currentDelay <= 0f)
			{
				base.transform.localPosition = this.currentTween.startPosition;
			}
			return;
		}
		this.dTimeAcc += Time.deltaTime;
		switch (this.currentTween.type)
		{
		case PositionTween.Type.Linear:
		{
			// Vector3.Lerp clamps progress to 0..1, so a frame that overshoots the duration lands
			// exactly on endPosition before CheckEnd ends the tween.
			float progress = this.dTimeAcc / this.currentTween.duration;
			base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, progress);
			// Adds a vertical arc 1 - (2p - 1)^2 scaled by JumpOffset: 0 at p = 0 and p = 1, 1 at
			// p = 0.5, and 0.75 at p = 0.25; with the default JumpOffset of 0 the path stays
			// straight.
			base.transform.localPosition += Vector3.up * this.JumpOffset * (1f - Mathf.Pow(progress * 2f - 1f, 2f));
			this.CheckEnd();
			return;
		}
		case PositionTween.Type.PulseOnce:
		{
			float pulseProgress = this.dTimeAcc / this.currentTween.duration;
			// Goes out to endPosition in the first half and back in the second; at p = 0.75 the
			// blend is Lerp(end, start, 0.5), halfway home.
			if (pulseProgress < 0.5f)
			{
				base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, pulseProgress * 2f);
			}
			else
			{
				base.transform.localPosition = Vector3.Lerp(this.currentTween.endPosition, this.currentTween.startPosition, (pulseProgress - 0.5f) * 2f);
			}
			this.CheckEnd();
			return;
		}
		case PositionTween.Type.PulseEndless:
		{
			// 0.5 - 0.5 cos(2π t / duration) eases from 0 at t = 0 to 1 at half the duration and
			// back to 0 at the full duration, repeating; with no CheckEnd it runs until EndTween
			// is called.
			float pulseBlend = 0.5f - 0.5f * Mathf.Cos(this.dTimeAcc / this.currentTween.duration * 3.1415927f * 2f);
			base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, pulseBlend);
			return;
		}
		case PositionTween.Type.Jump:
		{
			// The parabola is 0 at both ends and 1 at the midpoint, so the object reaches
			// endPosition at half time and returns; past the duration the value turns negative and
			// Lerp clamps it to startPosition.
			float jumpArc = 1f - Mathf.Pow(this.dTimeAcc / this.currentTween.duration * 2f - 1f, 2f);
			base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, jumpArc);
			this.CheckEnd();
			return;
		}
		case PositionTween.Type.Accelerated:
		{
			// Squared progress starts slowly and speeds up: at p = 0.5 the blend is 0.25.
			float acceleratedProgress = Mathf.Pow(this.dTimeAcc / this.currentTween.duration, 2f);
			base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, acceleratedProgress);
			base.transform.localPosition += Vector3.up * this.JumpOffset * (1f - Mathf.Pow(this.dTimeAcc / this.currentTween.duration * 2f - 1f, 2f));
			this.CheckEnd();
			return;
		}
		case PositionTween.Type.Decelerated:
		{
			// 1 - (1 - p)^2 starts fast and slows down: at p = 0.5 the blend is 0.75.
			float deceleratedProgress = 1f - Mathf.Pow(1f - this.dTimeAcc / this.currentTween.duration, 2f);
			base.transform.localPosition = Vector3.Lerp(this.currentTween.startPosition, this.currentTween.endPosition, deceleratedProgress);
			base.transform.localPosition += Vector3.up * this.JumpOffset * (1f - Mathf.Pow(this.dTimeAcc / this.currentTween.duration * 2f - 1f, 2f));
			this.CheckEnd();
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Shared by every finite curve; ending here replaces the frame's computed position with
	/// EndTween's final one in the same frame the duration is reached.
	/// </summary>
	private void CheckEnd()
	{
		if (this.dTimeAcc >= this.currentTween.duration)
		{
			this.EndTween(false);
		}
	}

	/// <summary>
	/// Reuses a PositionTween already on the object or adds one, and returns it so the caller can,
	/// for example, set JumpOffset on the tween that has just become current.
	/// </summary>
	public static PositionTween StartTween(GameObject gameObject, Vector3 startPosition, Vector3 endPosition, float duration, PositionTween.Type type = PositionTween.Type.Linear, float delay = 0f)
	{
		PositionTween positionTween = gameObject.GetComponent<PositionTween>();
		if (positionTween == null)
		{
			positionTween = gameObject.AddComponent<PositionTween>();
		}
		positionTween.Init(startPosition, endPosition, duration, type, delay, false);
		return positionTween;
	}

	/// <summary>
	/// Appends behind the current tween and anything already queued; the returned component's
	/// JumpOffset still refers to the current tween, not this one.
	/// </summary>
	public static PositionTween QueueTween(GameObject gameObject, Vector3 startPosition, Vector3 endPosition, float duration, PositionTween.Type type = PositionTween.Type.Linear, float delay = 0f)
	{
		PositionTween positionTween = gameObject.GetComponent<PositionTween>();
		if (positionTween == null)
		{
			positionTween = gameObject.AddComponent<PositionTween>();
		}
		positionTween.Init(startPosition, endPosition, duration, type, delay, true);
		return positionTween;
	}

	/// <summary>
	/// Does nothing when the object has no PositionTween or it is disabled, so an idle tween is not
	/// snapped again.
	/// </summary>
	public static void EndTween(GameObject gameObject, bool resetPosition = false)
	{
		PositionTween positionTween = gameObject.GetComponent<PositionTween>();
		if (positionTween != null && positionTween.enabled)
		{
			positionTween.EndTween(resetPosition);
		}
	}

	public PositionTween.PositionTweenData TweenData;

	/// <summary>
	/// Pending tweens in play order; created by the first queued Init and consumed from the front
	/// by EndTween.
	/// </summary>
	public List<PositionTween.PositionTweenData> QueuedTweens;

	private PositionTween.PositionTweenData currentTween;

	/// <summary>
	/// Target of EndTween(true); only Awake assigns it, always to Vector3.zero.
	/// </summary>
	private Vector3 originPosition;

	/// <summary>
	/// Seconds into the current tween, not counting its delay; divided by duration to get progress.
	/// </summary>
	private float dTimeAcc;

	/// <summary>
	/// Seconds of delay left; while above zero Update only counts it down.
	/// </summary>
	private float currentDelay;

	public enum Type
	{
		Linear,
		PulseOnce,
		PulseEndless,
		Jump,
		Accelerated,
		Decelerated
	}

	[Serializable]
	public class PositionTweenData
	{
		public Vector3 startPosition;

		public Vector3 endPosition;

		public float duration;

		public PositionTween.Type type;

		public float delay;

		/// <summary>
		/// Height of the vertical arc that Linear, Accelerated and Decelerated add at the halfway
		/// point; the other types ignore it.
		/// </summary>
		public float jumpOffset;
	}
}
