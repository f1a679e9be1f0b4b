/*
 * Handles tendrils that are cut or burned away. An attack whose object is in
 * AttackTriggeringCutEffect cuts them: a quick fade, then removal. Any other attack burns them in
 * timed stages. After 0.5 s a burn effect appears, the sprite darkens over 1 s, and a crumble
 * effect starts. Update then shrinks the tiled sprite's height over CrumbleDuration, and the
 * effect follows the shrinking top edge. This override does not call the base version, so the
 * activation is recorded in Disappear instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleTendrils : Obstacle
{
	public tk2dTiledSprite Sprite;

	public float CrumbleDuration = 1f;

	public GameObject BurnParticleEffect;

	public GameObject CutParticleEffect;

	public List<GameObject> AttackTriggeringCutEffect;

	protected GameObject particleEffectInstance;

	protected float initialHeight;

	/// <summary>
	/// Time passed since the crumble effect started; it drives the shrinking in Update.
	/// </summary>
	protected float dTimeAcc;

	public override void DestroyObstacle(AttackAbility attack)
	{
		if (!IsBeingDestroyed)
		{
			if (AttackTriggeringCutEffect.Contains(attack.gameObject))
			{
				GameObject cutEffect = Object.Instantiate(CutParticleEffect);
				// The effect sits at half the starting height, one unit toward the camera.
				cutEffect.transform.position = base.transform.position + Vector3.up * Mathf.RoundToInt(initialHeight / 2f) + Vector3.back;
				ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.BlackZeroA, 0.1f);
				Timer.StartTimer(base.gameObject, 0.1f, Disappear);
			}
			else
			{
				Timer.StartTimer(base.gameObject, 0.5f, StartBurn);
			}
			IsBeingDestroyed = true;
		}
	}

	private void Disappear()
	{
		Object.Destroy(base.gameObject);
		PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
	}

	private void StartBurn()
	{
		GameObject burnEffect = Object.Instantiate(BurnParticleEffect);
		burnEffect.transform.position = base.transform.position + Vector3.up * Mathf.RoundToInt(initialHeight / 2f) + Vector3.back;
		ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.Black, 1f);
		Timer.StartTimer(base.gameObject, 1f, StartParticleEffect);
	}

	private void StartParticleEffect()
	{
		particleEffectInstance = Object.Instantiate(DestroyParticleEffect);
		UpdateParticlePosition();
	}

	/// <summary>
	/// The full height is saved before any shrinking, since both the crumble and the effect
	/// position are worked out from it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		initialHeight = Sprite.dimensions.y;
	}

	protected override void Update()
	{
		base.Update();
		if (particleEffectInstance != null)
		{
			dTimeAcc += Time.deltaTime;
			// For example, with a height of 64 and a CrumbleDuration of 1, the sprite is 48 tall
			// after 0.25 s and 0 tall after 1 s. At that point Disappear destroys it and records
			// the activation.
			float crumbleProgress = Mathf.Clamp01(dTimeAcc / CrumbleDuration);
			Sprite.dimensions = new Vector2(Sprite.dimensions.x, Mathf.RoundToInt(initialHeight * (1f - crumbleProgress)));
			UpdateParticlePosition();
			if (crumbleProgress >= 1f)
			{
				Disappear();
			}
		}
	}

	private void UpdateParticlePosition()
	{
		float crumbleProgress = Mathf.Clamp01(dTimeAcc / CrumbleDuration);
		particleEffectInstance.transform.position = base.transform.position + Vector3.up * Mathf.RoundToInt(initialHeight * (1f - crumbleProgress)) + Vector3.back;
	}
}
