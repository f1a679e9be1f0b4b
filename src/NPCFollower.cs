/*
 * Moves a companion sprite along the ground after a target object, hiding it when the target is
 * gone or is the trainer being fought. Update switches between Idle and Following: following sets
 * speed from distance and steps toward the target along raycast ground, and idle waits until the
 * target is far enough away. SetPosition stores the unrounded ground position in lastPosition,
 * which is then used for all distance checks and movement, while the rendered position adds pixel
 * rounding, a flying bob and half the sprite height.
 */
using UnityEngine;

public class NPCFollower : MonoBehaviour
{
	public enum FollowerState
	{
		Idle,
		Following
	}

	public GameObject Monster;
	/// <summary>
	/// Below Min the follower stops; beyond Max, or lingering past Min plus 30, it starts
	/// following.
	/// </summary>
	public FloatRange TargetDistanceRange = new FloatRange(32f, 80f);
	/// <summary>
	/// Speed mapped from distance: Min at TargetDistanceRange.Min and Max at
	/// TargetDistanceRange.Max; Max also caps vertical ground snapping per second.
	/// </summary>
	public FloatRange SpeedDistanceScaling = new FloatRange(100f, 170f);
	public float Acceleration = 750f;
	protected Vector3 lastPosition;
	protected float currentSpeed;
	protected float targetSpeed;
	/// <summary>
	/// Elapsed visible time, driving the flying wave; reset on show and hide.
	/// </summary>
	protected float dTimeAcc;
	/// <summary>
	/// How long the target has stayed beyond the follow threshold while idle.
	/// </summary>
	protected float notFollowingTime;
	protected bool isVisible;
	protected MonsterVisuals visuals;
	protected FamiliarNPC FamiliarNPC;

	public FollowerState State { get; protected set; }

	public GameObject FollowingTarget { get; set; }

	public int Direction { get; protected set; }

	public tk2dBaseSprite Sprite { get; protected set; }

	public tk2dSpriteAnimator Animator { get; protected set; }

	private void Awake()
	{
		visuals = GetComponent<MonsterVisuals>();
		Sprite = GetComponent<tk2dBaseSprite>();
		Animator = GetComponent<tk2dSpriteAnimator>();
		FamiliarNPC = GetComponent<FamiliarNPC>();
	}

	private void Update()
	{
		if (FollowingTarget == null || !FollowingTarget.activeSelf)
		{
			SetVisible(false);
			return;
		}
		if (GameStateManager.Instance.IsCombat() && CombatController.Instance.CurrentEncounter.Trainer == FollowingTarget.GetComponent<NPC>())
		{
			SetVisible(false, true);
			return;
		}
		dTimeAcc += Time.deltaTime;
		float distance = Vector3.Distance(lastPosition, FollowingTarget.transform.position);
		if (State == FollowerState.Following)
		{
			// Linear in distance, e.g. 56 is halfway from 32 to 80, giving 100 + 70 * 0.5 = 135;
			// distances past 80 extrapolate above 170.
			targetSpeed = Mathf.Max(0f, SpeedDistanceScaling.Min + (SpeedDistanceScaling.Max - SpeedDistanceScaling.Min) * (distance - TargetDistanceRange.Min) / (TargetDistanceRange.Max - TargetDistanceRange.Min));
			// Moves speed toward the target by at most Acceleration per second, e.g. 750 * 0.02 =
			// 15 per frame at 50 frames per second, never overshooting.
			currentSpeed += Mathf.Sign(targetSpeed - currentSpeed) * Mathf.Min(Mathf.Abs(targetSpeed - currentSpeed), Acceleration * Time.deltaTime);
			ProgressGroundMovement();
			if (distance < TargetDistanceRange.Min)
			{
				State = FollowerState.Idle;
				PlayAnimation("idle");
			}
			return;
		}
		// While a position tween drives the transform, only the horizontal ground position is
		// synced from it and nothing else is touched.
		if (base.GetComponent<PositionTween>() != null && base.GetComponent<PositionTween>().isActiveAndEnabled)
		{
			lastPosition.x = base.transform.localPosition.x;
			return;
		}
		// Re-applied each idle frame so the flying bob keeps animating while standing still.
		SetPosition(lastPosition);
		if (distance > TargetDistanceRange.Min + 30f)
		{
			notFollowingTime += Time.deltaTime;
		}
		else
		{
			notFollowingTime = 0f;
		}
		// With defaults this fires beyond 80, or after more than half a second beyond 62.
		if (distance > TargetDistanceRange.Max || notFollowingTime > 0.5f)
		{
			StartFollowing();
			currentSpeed = 0f;
			notFollowingTime = 0f;
		}
	}

	/// <summary>
	/// Repeated calls with the current state do nothing. Hiding with fadeout keeps isVisible true
	/// until the 0.2 second timer calls FinishFadeout.
	/// </summary>
	public void SetVisible(bool isVisible, bool fadeout = false)
	{
		if (this.isVisible == isVisible)
		{
			return;
		}
		if (isVisible)
		{
			Clear();
			Vector3 groundPosition = FollowingTarget.transform.position;
			Vector3 down = Vector3.down;
			Bounds untrimmedBounds = FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds();
			// Target's feet: its centre lowered by half its untrimmed sprite height.
			groundPosition += down * Mathf.RoundToInt(untrimmedBounds.size.y / 2f);
			// Spawns 32 units to the left scaled by the target's horizontal scale, so a flipped
			// target puts it on the other side.
			Vector3 start = groundPosition + Vector3.left * FollowingTarget.transform.localScale.x * 32f;
			RaycastHit2D raycastHit2D = Utils.CheckForGround(start, 16f, 256f);
			// Ground found within 20 units of the target's feet is used; otherwise it spawns level
			// with the target, avoiding ledges and pits.
			if ((bool)raycastHit2D && Mathf.Abs(raycastHit2D.point.y - groundPosition.y) < 20f)
			{
				SetPosition(new Vector3(raycastHit2D.point.x, raycastHit2D.point.y, start.z));
			}
			else
			{
				SetPosition(groundPosition);
			}
			SetDirection(Mathf.Sign(groundPosition.x - base.transform.position.x));
			PlayAnimation("idle");
			ColorTween.StartTween(base.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f);
			if ((bool)visuals)
			{
				foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
				{
					particleEffect.Play();
				}
			}
			this.isVisible = true;
		}
		else
		{
			if (fadeout)
			{
				ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f);
				Timer.StartTimer(base.gameObject, 0.2f, FinishFadeout);
			}
			else
			{
				ColorTween.EndTween(base.gameObject);
				Sprite.color = GameDefines.GrayZeroA;
				this.isVisible = false;
			}
			if ((bool)visuals)
			{
				foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
				{
					particleEffect.Stop();
					// Without a fade, already-emitted particles are removed at once; with one they
					// are left to die out.
					if (!fadeout)
					{
						particleEffect.Clear();
					}
				}
			}
			dTimeAcc = 0f;
		}
	}

	private void FinishFadeout()
	{
		isVisible = false;
	}

	/// <summary>
	/// Resets motion state and faces right; the parameter is not used.
	/// </summary>
	public void Clear(bool clearForcePosition = false)
	{
		dTimeAcc = 0f;
		notFollowingTime = 0f;
		State = FollowerState.Idle;
		currentSpeed = 0f;
		SetDirection(1f);
	}

	private void StartFollowing()
	{
		State = FollowerState.Following;
		PlayAnimation("startWalk");
	}

	private void ProgressGroundMovement()
	{
		Vector3 targetPosition = FollowingTarget.transform.position + Vector3.down * Mathf.RoundToInt(FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f);
		// Movement is purely horizontal toward the target's feet; height follows the ground below.
		float sign = Mathf.Sign(targetPosition.x - base.transform.position.x);
		float step = currentSpeed * Time.deltaTime;
		Vector3 newPosition = lastPosition + Vector3.right * step * sign;
		RaycastHit2D raycastHit2D = Utils.CheckForGround(newPosition, 16f, 256f);
		float groundY = newPosition.y;
		if ((bool)raycastHit2D)
		{
			groundY = raycastHit2D.point.y;
		}
		float deltaY = groundY - newPosition.y;
		// Vertical change per frame is capped at SpeedDistanceScaling.Max per second, e.g. 170 *
		// 0.02 = 3.4 units, so steps and drops are climbed smoothly; no ground hit keeps the
		// height.
		newPosition.y += Mathf.Sign(deltaY) * Mathf.Min(Mathf.Abs(deltaY), SpeedDistanceScaling.Max * Time.deltaTime);
		float direction = Mathf.Sign(newPosition.x - lastPosition.x);
		SetDirection(direction);
		SetPosition(newPosition);
	}

	public void SetPosition(Vector3 position, float jumpOffset = 0f)
	{
		lastPosition = position;
		position.x = Mathf.RoundToInt(position.x);
		// Half the sprite height is added because positions are of the feet, while the transform
		// is at the sprite centre.
		position.y = Mathf.RoundToInt(position.y + GetFlyingOffset() + Sprite.GetUntrimmedBounds().size.y / 2f + jumpOffset);
		// Placed just behind the target in depth so the target draws on top.
		position.z = FollowingTarget.transform.localPosition.z + 0.05f;
		base.transform.position = position;
	}

	public Monster GetMonster()
	{
		// A FamiliarNPC component's monster takes precedence over the assigned prefab.
		Monster result = ((Monster != null) ? Monster.GetComponent<Monster>() : null);
		if (FamiliarNPC != null)
		{
			result = FamiliarNPC.Monster;
		}
		return result;
	}

	/// <summary>
	/// Assumes GetMonster is not null. With wave movement the bob adds 0 to 14, e.g. FlyingOffset
	/// 10 gives 10 to 24.
	/// </summary>
	public int GetFlyingOffset()
	{
		Monster monster = GetMonster();
		if (monster.FlyingOffset > 0f)
		{
			float wave = (monster.FlyingWaveMovement ? (Mathf.Sin(dTimeAcc * 2f) * 7f + 7f) : 0f);
			return Mathf.RoundToInt(monster.FlyingOffset + wave);
		}
		return 0;
	}

	public void SetDirection(float direction)
	{
		// Zero is ignored so the current facing is kept; facing is a horizontal scale flip.
		if (direction != 0f)
		{
			Direction = (int)direction;
			base.transform.localScale = new Vector3(direction, 1f, 1f);
		}
	}

	public void PlayAnimation(string animationName)
	{
		// Missing clips fall back: attackFast to attack, startWalk to walk, walk to idle; other
		// missing names play nothing.
		if (Animator.GetClipByName(animationName) != null)
		{
			Animator.Play(animationName);
		}
		else if (animationName == "attackFast")
		{
			PlayAnimation("attack");
		}
		else if (animationName == "startWalk")
		{
			PlayAnimation("walk");
		}
		else if (animationName == "walk")
		{
			PlayAnimation("idle");
		}
	}
}
