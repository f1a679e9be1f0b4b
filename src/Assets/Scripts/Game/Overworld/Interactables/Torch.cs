/*
 * A flickering torch that lights up when attacked and remembers that state on the current minimap
 * entry. Start restores the saved lit state or hides the light, and Update drives a sine-based
 * flicker of scale and alpha on the light, bright sprite and optional background. Enkindle plays
 * particles, starts fade-in tweens and marks the entry, then Update waits out a one-second
 * enkindling window before flickering resumes. The enkindle progress bool is set either in Start,
 * for torches already lit, or when that window ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Torch : Interactable
{
	public bool IsEnkindled = true;
	public float timeOffset;
	public float SpeedMultiplier = 1f;
	public float InnerSpeedMultiplier = 5f;
	public float InnerIntensity = 0.25f;
	public float AlphaFlickerRange = 0.1f;
	public float BackgroundFlickerRange = 0.1f;
	public float SizeFlickerRange = 0.1f;
	public float FlickerSpeedRange = 0.3f;
	public float FlickerSpeedRate = 1.5f;
	public string ActivatesBoolOnEnkindle = string.Empty;

	public tk2dSprite BrightTorch;
	public tk2dSprite TorchLight;
	public tk2dSprite Background;
	public List<ParticleSystem> Particles;

	/// <summary>
	/// Counts down from 1 during the enkindling window; while it is positive, Update writes no
	/// colors and does not advance the flicker time.
	/// </summary>
	public float EnkindlingTime { get; protected set; }

	public override bool CanInteract() { return false; }

	protected override void Start()
	{
		base.Start();

		// The base Start still runs before these guards, so a torch without a GameController or
		// light only skips its own setup.
		if (GameController.Instance == null) { return; }
		if (TorchLight == null) { return; }

		// The original light and background colors are cached here because the flicker rescales
		// their alpha from these values every frame and Enkindle fades back to them.
		lightColor = TorchLight.color;
		if(Background != null) {
			backgroundColor = Background.color;
		}	
		time = timeOffset;

		if(!IsEnkindled)
		{
			// A torch lit earlier in this map entry comes back lit instead of dark.
			if(PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID))
			{
				IsEnkindled = true;
			}
			else
			{
				if(Particles != null)
				{
					foreach (ParticleSystem particle in Particles)
					{
						particle.Stop();
					}
				}
				
				if(Background != null) {
					Background.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);
				}	
				BrightTorch.color = new Color(BrightTorch.color.r, BrightTorch.color.g, BrightTorch.color.b, 0);
				TorchLight.color = new Color(lightColor.r, lightColor.g, lightColor.b, 0);
			}
		}

		if(IsEnkindled && ActivatesBoolOnEnkindle != string.Empty)
		{
			ProgressManager.Instance.SetBool(ActivatesBoolOnEnkindle, true);
		}
	}

	protected override void Update()
	{
		if (IsEnkindled && TorchLight != null)
		{
			// Two sines, the inner one faster and weighted by InnerIntensity, are normalised to
			// 0..1. With InnerIntensity 0.25 and both sines at 0, the sum is (1 + 1 × 0.25) / 2.5
			// = 0.5, so the light scale becomes 1 − 0.1 × 0.5 = 0.95.
			float timeCurve = 1 + Mathf.Sin(time * SpeedMultiplier) + (1 + Mathf.Sin(time * InnerSpeedMultiplier * SpeedMultiplier)) * InnerIntensity;
			timeCurve = timeCurve / (2 + 2 * InnerIntensity);

			float randomSizeTimeCurve = 1 - SizeFlickerRange * timeCurve;
			TorchLight.transform.localScale = new Vector3(randomSizeTimeCurve, randomSizeTimeCurve, randomSizeTimeCurve);

			if (EnkindlingTime > 0)
			{
				// Time to start lighting
				EnkindlingTime -= Time.deltaTime;
				// The bool is set only on the frame the countdown crosses zero, so it fires once
				// per enkindling.
				if (EnkindlingTime <= 0 && ActivatesBoolOnEnkindle != string.Empty)
				{
					ProgressManager.Instance.SetBool(ActivatesBoolOnEnkindle, true);
				}
			}
			else
			{
				// The flicker clock runs at a speed that itself varies by ±FlickerSpeedRange, so
				// the flicker does not repeat at a fixed rate.
				float randomSpeedTimeCurve = 1 + Mathf.Sin(time * FlickerSpeedRate) * FlickerSpeedRange;
				time += Time.deltaTime * randomSpeedTimeCurve;

				BrightTorch.color = new Color(BrightTorch.color.r, BrightTorch.color.g, BrightTorch.color.b,  1 - timeCurve);
				TorchLight.color = new Color(lightColor.r, lightColor.g, lightColor.b, lightColor.a * (1 - AlphaFlickerRange * timeCurve));
				if(Background != null) {
					Background.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a * (1 - BackgroundFlickerRange * timeCurve));
				}
			}
		}
	}

	public override void TriggeredByAttack(AttackAbility action)
	{
		if (!IsEnkindled)
		{
			Enkindle();
		}
	}

	private void Enkindle()
	{
		IsEnkindled = true;
		EnkindlingTime = 1f;

		// Unlike Start, this loop does not check Particles for null.
		foreach (ParticleSystem particle in Particles)
		{
			particle.Play();
		}
		if(Background != null) {
			ColorTween.StartTween(Background.gameObject, Background.color, backgroundColor, 1f, ColorTween.Type.Linear, 0f);
		}
		// The target color has no alpha argument, so the bright sprite fades up to full opacity.
		ColorTween.StartTween(BrightTorch.gameObject, BrightTorch.color, new Color(BrightTorch.color.r, BrightTorch.color.g, BrightTorch.color.b), 1f, ColorTween.Type.Linear, 0f);
		ColorTween.StartTween(TorchLight.gameObject, TorchLight.color, lightColor, 0.5f, ColorTween.Type.Linear, 0f);

		PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
	}

	/// <summary>
	/// The torch is listed in GameController.Torches only while it is enabled.
	/// </summary>
	private void OnEnable()
	{
		if(GameController.Instance == null) {return;}
		
		GameController.Instance.Torches.Add(this);
	}

	private void OnDisable()
	{
		if(GameController.Instance == null) {return;}
		
		GameController.Instance.Torches.Remove(this);
	}

	protected Color lightColor;
	protected Color backgroundColor;

	protected float time;
}
