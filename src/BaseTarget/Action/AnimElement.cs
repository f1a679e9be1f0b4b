/*
 * Spawns and runs one visual effect instance for a combat action: the static PlayAnimElement
 * copies a prefab into the level, mirrors it horizontally and/or vertically, and rewrites the data
 * of its position, scale and rotation tweens so authored offsets land around the target. After
 * spawning, Update counts scaled time. Once Duration passes, it hides the sprite renderers and
 * destroys the object only when particle work has finished. OffsetPosition moves a live instance
 * without its tweens pulling it back to the old place.
 */
using UnityEngine;

public class AnimElement : MonoBehaviour
{
	public float Duration;

	public float Direction
	{
		get
		{
			// Sign for mirroring x values: 1 normally, -1 once the instance was spawned flipped
			// horizontally.
			return IsFlippedHorizontal ? -1 : 1;
		}
	}

	public bool IsFlippedHorizontal
	{
		get;
		protected set;
	}

	public bool IsFlippedVertical
	{
		get;
		protected set;
	}

	public Vector3 TargetPosition
	{
		get;
		protected set;
	}

	public Monster Caster
	{
		get;
		set;
	}

	public Monster Target
	{
		get;
		set;
	}

	public float Timer
	{
		get;
		protected set;
	}

	/// <summary>
	/// Set once the sprite renderers have been hidden, so the component lookup and disabling happen
	/// only on the first expired frame.
	/// </summary>
	protected bool deactivatedSprites;


	public bool TimeExpired ()
	{
		return Timer >= Duration;
	}

	public virtual void Update ()
	{
		// Timer follows Time.deltaTime, so it slows or pauses with Time.timeScale.
		Timer += Time.deltaTime;
		if (TimeExpired())
		{
			if (!deactivatedSprites)
			{
				foreach (tk2dBaseSprite sprite in GetComponents<tk2dBaseSprite>())
				{
					sprite.GetComponent<Renderer>().enabled = false;
				}
				deactivatedSprites = true;
			}

			// Any AnimElementParticle that has not yet played its effect keeps the object alive
			// past Duration.
			AnimElementParticle[] particles = GetComponents<AnimElementParticle>();
			bool particlesStillPlaying = false;
			foreach (AnimElementParticle particle in particles)
			{
				if (!particle.PlayedParticleEffect)
				{
					particlesStillPlaying = true;
					break;
				}
			}

			bool anyParticleSystemPlaying = false;
			// Only the presence of a ParticleSystem component on a direct child is tested, not
			// whether it is emitting, so any such child blocks destruction.
			foreach (Transform child in transform)
			{
				if (child.GetComponent<ParticleSystem>() != null)
				{
					anyParticleSystemPlaying = true;
				}
			}
			
			// deactivatedSprites is always true here because it is set above; the real conditions
			// are the two particle checks.
			if (deactivatedSprites && !particlesStillPlaying && !anyParticleSystemPlaying)
			{
				Destroy(gameObject);
			}
		}
	}
	/// <summary>
	/// Tween start and end points are shifted along with the transform; otherwise the running tween
	/// would write its old positions back on the next step. Queued tweens are shifted too so later
	/// legs stay consistent.
	/// </summary>
	public void OffsetPosition(Vector3 offset)
	{
		PositionTween positionTween = GetComponent<PositionTween>();
		if (positionTween != null)
		{
			positionTween.CurrentTween.startPosition += offset;
			positionTween.CurrentTween.endPosition += offset;
			foreach (PositionTween.PositionTweenData nextTween in positionTween.QueuedTweens)
			{
				nextTween.startPosition += offset;
				nextTween.endPosition += offset;
			}
		}
		transform.localPosition += offset;
	}

	public static AnimElement PlayAnimElement(GameObject animElementGO, Vector3 targetPos, bool flipHorizontal = false, bool flipVertical = false)
	{
		// The returned element belongs to the spawned copy; the prefab itself is never changed.
		GameObject animElementGOinScene = (GameObject)Utils.InstantiateInLevel(animElementGO);
		AnimElement animElement = animElementGOinScene.GetComponent<AnimElement>();
		// Keeps the prefab's authored local z as depth, so callers pass only the target x and y.
		// Example: target (5,2,0) and prefab z -1 give (5,2,-1).
		targetPos += Vector3.forward * animElementGO.transform.localPosition.z;
		if (flipHorizontal)
		{
			// Mirroring is done by negating the local scale, which also flips any child sprites
			// and effects.
			animElementGOinScene.transform.localScale = Utils.VectorChangeX(animElementGOinScene.transform.localScale, -animElementGOinScene.transform.localScale.x);
		}
		if (flipVertical)
		{
			animElementGOinScene.transform.localScale = Utils.VectorChangeY(animElementGOinScene.transform.localScale, -animElementGOinScene.transform.localScale.y);
		}
		PositionTween positionTween = animElementGOinScene.GetComponent<PositionTween>();
		if (positionTween != null)
		{
			// Tween positions are authored as offsets from the target; they are mirrored and then
			// made absolute. Example: start (1,0,0), horizontal flip, target (5,2,0) gives start
			// (4,2,0).
			AdjustPositionForTween(positionTween.CurrentTween, targetPos, flipHorizontal, flipVertical);
			foreach (PositionTween.PositionTweenData nextTween in positionTween.QueuedTweens)
			{
				AdjustPositionForTween(nextTween, targetPos, flipHorizontal, flipVertical);
			}
			// The instance is placed at the first tween's start so the first frame does not jump.
			animElementGOinScene.transform.localPosition = positionTween.CurrentTween.startPosition;
		}
		else
		{
			// Without a position tween the element sits exactly on the target, in world space.
			animElementGOinScene.transform.position = targetPos;
		}

		AnimElementProjectile projectile = animElementGOinScene.GetComponent<AnimElementProjectile>();

		if (projectile != null)
		{
			if (flipHorizontal)
			{
				// Projectile offsets relative to caster and target are mirrored on the same axes
				// as the visual.
				projectile.CasterOffset = Utils.VectorChangeX(projectile.CasterOffset, -projectile.CasterOffset.x);
				projectile.TargetOffset = Utils.VectorChangeX(projectile.TargetOffset, -projectile.TargetOffset.x);
			}
			if (flipVertical)
			{
				projectile.CasterOffset = Utils.VectorChangeY(projectile.CasterOffset, -projectile.CasterOffset.y);
				projectile.TargetOffset = Utils.VectorChangeY(projectile.TargetOffset, -projectile.TargetOffset.y);
			}
		}

		ScaleTween[] scaleTweens = animElementGOinScene.GetComponents<ScaleTween>();
		foreach (ScaleTween scaleTween in scaleTweens)
		{
			if (scaleTween != null)
			{
				AdjustScaleForTween(scaleTween.CurrentTween, flipHorizontal, flipVertical);
				foreach (ScaleTween.ScaleTweenData nextTween in scaleTween.QueuedTweens)
				{
					AdjustScaleForTween(nextTween, flipHorizontal, flipVertical);
				}
			}
		}

		RotationTween rotationTween = animElementGOinScene.GetComponent<RotationTween>();

		// A horizontal mirror reverses turning direction, so a preset z tilt is negated. A
		// vertical flip alone leaves the tilt as authored.
		if (animElementGOinScene.transform.localRotation.eulerAngles.z != 0 && flipHorizontal)
		{
			Quaternion rot = animElementGOinScene.transform.localRotation;
			Vector3 euler = rot.eulerAngles;
			euler.z = -euler.z;
			rot.eulerAngles = euler;
			animElementGOinScene.transform.localRotation = rot;
		}

		if (rotationTween != null)
		{
			AdjustRotationForTween(rotationTween.CurrentTween, flipHorizontal, flipVertical);
			foreach (RotationTween.RotationTweenData nextTween in rotationTween.QueuedTweens)
			{
				AdjustRotationForTween(nextTween, flipHorizontal, flipVertical);
			}
		}

		// Flags and target are stored after all adjustments; components such as
		// AnimElementLightning read TargetPosition later.
		animElement.IsFlippedHorizontal = flipHorizontal;
		animElement.IsFlippedVertical = flipVertical;

		animElement.TargetPosition = targetPos;

		return animElement;
	}

	protected static void AdjustRotationForTween(RotationTween.RotationTweenData tween, bool flipHorizontal, bool flipVertical)
	{
		// Negation applies only when the flip is horizontal alone; a vertical-only flip leaves the
		// angles untouched.
		if (flipHorizontal && flipVertical)
		{
			// AnimElement is unchanged
		}
		else if (flipHorizontal)
		{
			tween.startRotation = -tween.startRotation;
			tween.endRotation = -tween.endRotation;
		}
	}

	protected static void AdjustScaleForTween(ScaleTween.ScaleTweenData tween, bool flipHorizontal, bool flipVertical)
	{
		// Every scale tween's x and y signs follow the flips, matching the negated transform scale
		// so a tween does not undo the mirror. Example: start (1,1,1) with a vertical flip becomes
		// (1,-1,1).
		tween.startScale = new Vector3(tween.startScale.x * (flipHorizontal ? -1 : 1),
										tween.startScale.y * (flipVertical ? -1 : 1),
										tween.startScale.z);
		tween.endScale = new Vector3(tween.endScale.x * (flipHorizontal ? -1 : 1),
										tween.endScale.y * (flipVertical ? -1 : 1),
										tween.endScale.z);
	}

	/// <summary>
	/// Mirrors the offsets first and adds targetPos after, so the mirror is taken around the target
	/// rather than the world origin.
	/// </summary>
	protected static void AdjustPositionForTween(PositionTween.PositionTweenData tween, Vector3 targetPos, bool flipHorizontal, bool flipVertical)
	{
		if (flipHorizontal)
		{
			tween.startPosition = Utils.VectorChangeX(tween.startPosition, -tween.startPosition.x);
			tween.endPosition = Utils.VectorChangeX(tween.endPosition, -tween.endPosition.x);
		}
		if (flipVertical)
		{
			tween.startPosition = Utils.VectorChangeY(tween.startPosition, -tween.startPosition.y);
			tween.endPosition = Utils.VectorChangeY(tween.endPosition, -tween.endPosition.y);
		}
		tween.startPosition += targetPos;
		tween.endPosition += targetPos;
	}
}
