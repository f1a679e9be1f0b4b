/*
 * Script node that plays a death sequence on a target. A hit animation, gray flash and sound come
 * first; then the sprite is clipped away from the top over one second while a dying effect follows
 * the cut line. Finally the target is deactivated and the cinematic ends.
 */
using System;
using tk2dRuntime.TileMap;
using UnityEngine;

public class DieAction : ScriptAction
{
	public GameObject Target;

	protected GameObject dyingParticle;
	protected float dTimeAcc = 0f;
	
	public override void StartNode(ScriptImpulse impulse)
	{
		dTimeAcc = 0f;

		GameObject target = GetTarget(Target);

		var anim = target.GetComponent<tk2dSpriteAnimator>();

		if (anim!=null)
		{
			if (anim.GetClipByName("hit")!=null)
			{
				anim.Play("hit");
			}
		}

		ColorTween.StartTween(target, Color.gray, Color.white, 0.25f, ColorTween.Type.Linear, 0f);

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterDying, 0.75f);


		var particles = target.GetComponentsInChildren<ParticleSystem>();

		foreach (var ps in particles)
		{
			ps.Stop();
		}

		StartCinematic();
	}

	public override void Update()
	{
		dTimeAcc += Time.deltaTime;

		// The first 0.25 s match the flash length set in StartNode. The clip then runs from 0.25 s
		// to 1.25 s.
		if (dTimeAcc > 0.25f)
		{
			GameObject target = GetTarget(Target);

			tk2dClippedSprite spr = target.GetComponent<tk2dClippedSprite>();

			if (dyingParticle==null)
			{
				dyingParticle = GameObject.Instantiate(Prefabs.Instance.MonsterDyingEffectNormal) as GameObject;
				dyingParticle.AddComponent<ParticleAutoDestroyer>();
			}

			float f = Mathf.Clamp01(dTimeAcc - 0.25f);

			// At 0.75 s, f is 0.5, so only the lower half stays visible. The effect sits at the
			// center, because the offset (1 - 2f) moves it from +extents.y at f 0 to -extents.y at
			// f 1.
			spr.clipTopRight = new Vector2(1f, 1f - f);

			Vector3 pos = target.transform.position;
			pos.y += (1f - f * 2) * spr.GetBounds().extents.y;
			pos.z -= 0.1f;

			dyingParticle.transform.position = pos;

			if (f >= 1f)
			{
				// The clip is reset to full while the color goes transparent, so the sprite is
				// whole but invisible if it is later reactivated. Clearing dyingParticle lets a
				// rerun spawn a new effect.
				spr.clipTopRight = Vector2.one;
				spr.color = new Color(1,1,1,0);
				target.gameObject.SetActive(false);
				dyingParticle = null;
				Finish();
			}
		}
		
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
