/*
 * Shows an NPC as either FamiliarPrefab or WolfPrefab. When the player's familiar has the same ID
 * as FamiliarPrefab, the NPC takes the wolf's sprite, animation library and name; otherwise it
 * shows the familiar raised by FlyingOffset. Either way it records the chosen Monster, applies
 * Shift when SanctuaryShifted is set and Shift isn't Normal, and initialises MonsterVisuals.
 */
using UnityEngine;

public class FamiliarNPC : MonoBehaviour
{
	public GameObject FamiliarPrefab;
	public GameObject WolfPrefab;
	public float FlyingOffset;
	public bool AutoUpdateFamiliarVisuals;
	public EShift Shift;

	protected Vector3 originalPosition;
	protected Vector2 originalSpriteSize;

	public Monster Monster { get; protected set; }

	void Awake()
	{
		// Captured once, so later UpdateFamiliarVisuals calls offset from the start instead of
		// stacking.
		originalPosition = transform.localPosition;
		originalSpriteSize = GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;

		if (AutoUpdateFamiliarVisuals)
		{
			UpdateFamiliarVisuals();
		}
	}

	public void UpdateFamiliarVisuals()
	{
		if (PlayerController.Instance.Monsters.Familiar != null && FamiliarPrefab.GetComponent<Monster>().ID == PlayerController.Instance.Monsters.Familiar.ID)
		{
			GetComponent<tk2dBaseSprite>().SetSprite(WolfPrefab.GetComponent<tk2dBaseSprite>().spriteId);
			GetComponent<tk2dSpriteAnimator>().Library = WolfPrefab.GetComponent<tk2dSpriteAnimator>().Library;
			GetComponent<tk2dSpriteAnimator>().Play("idle");

			GetComponent<NPC>().NameOverride = WolfPrefab.GetComponent<NPC>().GetName();

			this.Monster = WolfPrefab.GetComponent<Monster>();

			// Adjust the position of the monster based on its size
			transform.localPosition = originalPosition + Vector3.up * (int)Mathf.Round((WolfPrefab.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y - originalSpriteSize.y) / 2.0f);

			if (ProgressManager.Instance.GetBool("SanctuaryShifted") && Shift != EShift.Normal)
			{
				// Override the visual
				GetComponent<MonsterVisuals>().ShiftOverride = Shift;
			}

			GetComponent<MonsterVisuals>().Init(this.Monster, GetComponent<tk2dSpriteAnimator>(), false);
		}
		else
		{
			transform.localPosition = originalPosition + Vector3.up * FlyingOffset;

			this.Monster = FamiliarPrefab.GetComponent<Monster>();

			if (ProgressManager.Instance.GetBool("SanctuaryShifted") && Shift != EShift.Normal)
			{
				// Override the visual
				GetComponent<MonsterVisuals>().ShiftOverride = Shift;
			}

			GetComponent<MonsterVisuals>().Init(this.Monster, GetComponent<tk2dSpriteAnimator>(), false);
		}
	}
}
