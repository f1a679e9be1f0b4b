/*
 * Attaches a monster's particle effects to a sprite and keeps both matched to the monster's light
 * or dark shift. Init binds a monster and an animator: a new monster clears the old effects and
 * builds new ones, while the same monster only reactivates the existing effects. Each frame,
 * Update reapplies the shift and rebuilds the particles if it changed. It also lets a
 * MonsterParticleOffset on the monster reposition the particles, and destroys replaced effects
 * once all of them have finished. ShiftOverride, when not None, takes precedence over the
 * monster's own shift.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterVisuals : MonoBehaviour
{
	public List<ParticleSystem> ParticleEffects
	{
		get
		{
			return particleEffects;
		}
	}

	public EShift ShiftOverride { get; set; }

	public void Init(Monster monster, tk2dSpriteAnimator animator, bool isUI = true)
	{
		this.animator = animator;
		this.isUI = isUI;
		sprite = animator.GetComponent<tk2dBaseSprite>();
		// Cleanup sets monster to null, and it is assigned again at the end of Init.
		if (this.monster != monster)
		{
			Cleanup();
			if (monster != null)
			{
				UpdateParticles(monster);
				UpdateShift(monster);
			}
		}
		else if (monster != null)
		{
			foreach (ParticleSystem particleSystem in particleEffects)
			{
				particleSystem.gameObject.SetActive(true);
			}
		}
		this.monster = monster;
	}

	private void UpdateParticles(Monster monster)
	{
		// UI views build particles only for monsters flagged to show them in menus.
		if (monster.ShowParticlesInMenus || !isUI)
		{
			List<ParticleSystem> particleTemplates = monster.NormalParticles;
			EShift shift = GetShift(monster);
			if (particleEffects.Count != 0)
			{
				// Old effects are stopped rather than destroyed so their live particles can fade
				// out. Update destroys them once none is still alive.
				runOutParticles.AddRange(particleEffects);
				foreach (ParticleSystem particleSystem in particleEffects)
				{
					particleSystem.Stop();
				}
				particleEffects.Clear();
			}
			// The light or dark set is used only when it exists and is not empty; otherwise the
			// normal set is used.
			if (shift == EShift.Light && monster.LightParticles != null && monster.LightParticles.Count > 0)
			{
				particleTemplates = monster.LightParticles;
			}
			else if (shift == EShift.Dark && monster.DarkParticles != null && monster.DarkParticles.Count > 0)
			{
				particleTemplates = monster.DarkParticles;
			}
			if (particleTemplates != null)
			{
				foreach (ParticleSystem particleTemplate in particleTemplates)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(particleTemplate.gameObject);
					gameObject.SetActive(true);
					gameObject.name = particleTemplate.name;
					gameObject.transform.SetParent(base.transform, false);
					Vector3 localPosition = particleTemplate.transform.localPosition;
					gameObject.transform.localPosition = localPosition;
					particleEffects.Add(gameObject.GetComponent<ParticleSystem>());
				}
			}
			// Recorded so that UpdateShift rebuilds the particles only when the shift changes.
			particlesShift = shift;
		}
	}

	private void OnDisable()
	{
		// Run-out effects are destroyed at once when this component is disabled, because Update no
		// longer waits for them.
		ClearRunningOutParticles();
	}

	public EShift GetShift(Monster monster)
	{
		EShift result = ShiftOverride;
		if (ShiftOverride == EShift.None)
		{
			result = monster.Shift;
		}
		return result;
	}

	private void UpdateShift(Monster monster)
	{
		EShift shift = GetShift(monster);
		if (sprite.Shift != shift)
		{
			sprite.Shift = shift;
			// Setting the current sprite id again makes the sprite redraw with the new shift.
			sprite.SetSprite(sprite.spriteId);
		}
		if (shift != particlesShift)
		{
			UpdateParticles(monster);
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem particleSystem in particleEffects)
		{
			particleSystem.Stop();
		}
	}

	private void Update()
	{
		if (monster != null)
		{
			UpdateShift(monster);
			MonsterParticleOffset particleOffset = monster.GetComponent<MonsterParticleOffset>();
			if (particleOffset != null)
			{
				particleOffset.UpdateParticleOffset(animator, particleEffects);
			}
			foreach (ParticleSystem particleSystem in particleEffects)
			{
				Vector3 localScale = particleSystem.transform.localScale;
				particleSystem.transform.localScale = Vector3.zero;
				particleSystem.transform.localScale = localScale;
			}
			bool anyStillAlive = false;
			// IsAlive(true) also counts child systems. All run-out effects are destroyed together
			// once none of them reports alive.
			if (runOutParticles.Count > 0)
			{
				foreach (ParticleSystem fadingParticle in runOutParticles)
				{
					if (fadingParticle.IsAlive(true))
					{
						anyStillAlive = true;
						break;
					}
				}
				if (!anyStillAlive)
				{
					ClearRunningOutParticles();
				}
			}
		}
	}

	private void ClearRunningOutParticles()
	{
		foreach (ParticleSystem ps in runOutParticles)
		{
			UnityEngine.Object.Destroy(ps.gameObject);
		}
		runOutParticles.Clear();
	}

	/// <summary>
	/// Unlike Cleanup, this only hides the effects, and Init with the same monster shows them
	/// again.
	/// </summary>
	public void Disable()
	{
		foreach (ParticleSystem particleSystem in particleEffects)
		{
			particleSystem.gameObject.SetActive(false);
		}
	}

	public void Cleanup()
	{
		foreach (ParticleSystem particleSystem in particleEffects)
		{
			UnityEngine.Object.Destroy(particleSystem.gameObject);
		}
		particleEffects.Clear();
		ClearRunningOutParticles();
		monster = null;
	}

	protected Monster monster;

	protected List<ParticleSystem> particleEffects = new List<ParticleSystem>();

	protected List<ParticleSystem> runOutParticles = new List<ParticleSystem>();

	protected tk2dSpriteAnimator animator;

	protected tk2dBaseSprite sprite;

	protected EShift particlesShift;

	protected bool isUI;
}
