/*
 * Holds an NPC's display data and its combat staging. Start sets the sprite shift, can spawn a
 * follower that trails the NPC, and hooks animation completion. StartCombat saves the NPC's
 * position and facing, fades out, moves the NPC to its combat spot and fades back in. EndCombat
 * restores the saved values in the same fade-out, move, fade-in pattern.
 */
using UnityEngine;

public class NPC : MonoBehaviour
{
	public Vector2 PortraitOffset;

	public string Name;

	public float DialogueOffset;

	public GameObject FollowingMonster;

	public Vector3 CombatPosition { get; set; }

	public Vector3 PreCombatPosition { get; set; }

	public float PreCombatDirection { get; set; }

	public NPCFollower FollowerInstance { get; protected set; }

	public string NameOverride { get; set; }

	public EShift Shift;

	/// <summary>
	/// A non-empty NameOverride is used as given; otherwise Name goes through localization.
	/// </summary>
	public string GetName()
	{
		if (NameOverride != null && NameOverride != "")
		{
			return NameOverride;
		}
		return Utils.LocalizeString(Name);
	}

	private void Start()
	{
		if (Shift != EShift.None)
		{
			GetComponent<tk2dBaseSprite>().Shift = Shift;
		}
		// The follower is spawned only in a running game, and set to follow this NPC. A
		// FamiliarNPC on it refreshes its visuals first.
		if (GameController.Instance != null && FollowingMonster != null)
		{
			GameObject followerObject = Object.Instantiate(FollowingMonster);
			FamiliarNPC familiar = followerObject.GetComponent<FamiliarNPC>();
			if (familiar != null)
			{
				familiar.UpdateFamiliarVisuals();
			}
			FollowerInstance = followerObject.GetComponent<NPCFollower>();
			FollowerInstance.FollowingTarget = base.gameObject;
			FollowerInstance.SetVisible(true);
		}
		tk2dSpriteAnimator spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		if (spriteAnimator != null)
		{
			spriteAnimator.AnimationCompleted += OnAnimationCompleted;
		}
	}

	public void StartCombat(Vector3 combatPosition)
	{
		CombatPosition = combatPosition;
		PreCombatPosition = base.transform.position;
		// The x scale holds the facing, which PositionAfterCombat puts back.
		PreCombatDirection = base.transform.localScale.x;
		ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.3f);
		// The move happens at 0.5 s, after the 0.3 s fade has hidden the NPC. The fade back in is
		// queued with a 1.3 s delay.
		Timer.StartTimer(base.gameObject, 0.5f, PositionForCombat);
		ColorTween.QueueTween(base.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f, ColorTween.Type.Linear, 1.3f);
	}

	protected void PositionForCombat()
	{
		base.transform.position = CombatPosition;
		// The NPC faces against the combat direction, toward the enemies on the other side.
		base.transform.localScale = new Vector3(-CombatController.Instance.Direction, 1f, 1f);
	}

	public void EndCombat()
	{
		ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.3f);
		// Here the move comes at 0.3 s, right when the fade-out ends.
		Timer.StartTimer(base.gameObject, 0.3f, PositionAfterCombat);
		ColorTween.QueueTween(base.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f);
	}

	public void PlayAnimation(string animName)
	{
		// Clip names the animator doesn't have are ignored.
		tk2dSpriteAnimator spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		if (spriteAnimator != null && spriteAnimator.GetClipByName(animName) != null)
		{
			spriteAnimator.Play(animName);
		}
	}

	protected void PositionAfterCombat()
	{
		base.transform.position = PreCombatPosition;
		base.transform.localScale = new Vector3(PreCombatDirection, 1f, 1f);
	}

	private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// After the "order" clip, the NPC goes back to its combat idle loop.
		if (clip.name == "order")
		{
			PlayAnimation("combatIdle");
		}
	}
}
