/*
 * Base for combat particle effects that know the acting monster and a target point, and can mirror
 * particle rotation toward the target.
 */
using UnityEngine;

public class ParticleActionModifier : ParticleModifier
{
	public bool flipRotation = false;

	public Vector3 Target { get; set; }
	public Monster Initiator { get; set; }

	protected virtual void Start()
	{
		if (flipRotation && Initiator.transform.position.x > Target.x)
		{
			ParticleSystem.MainModule main = pSystem.main;
			// Mirrors the start angle about pi, so 0.5 rad becomes about 2.64 rad; only the
			// constant value of each curve is read.
			main.startRotation = Mathf.PI - main.startRotation.constant;

			ParticleSystem.RotationOverLifetimeModule rot = pSystem.rotationOverLifetime;
			rot.x = -rot.x.constant;
			rot.y = -rot.y.constant;
			rot.z = -rot.z.constant;
		}
	}
}
