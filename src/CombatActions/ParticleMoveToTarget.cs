/*
 * Flies each particle from the initiator's center to the target over its lifetime, with an
 * optional random end offset and an upward arc.
 */
using UnityEngine;

public class ParticleMoveToTarget : ParticleActionModifier
{
	public Vector3 InitiatorOffset;
	public Vector3 TargetOffset;
	public float RandomTargetOffset;
	public float CurveOffset;

	protected override void OnNewParticleCreated(int particleIndex)
	{
		if (RandomTargetOffset != 0)
		{
			float randomAngle = RandomPool.Instance.Range(-Mathf.PI, Mathf.PI);
			// The random offset lies on a circle of radius RandomTargetOffset and goes into z and
			// w, which UpdateParticles adds as the end point's x and y.
			customData1[particleIndex] = new Vector4(0, 0, Mathf.Sin(randomAngle) * RandomTargetOffset, Mathf.Cos(randomAngle) * RandomTargetOffset);
		}
	}

	protected override void UpdateParticles(int particlesAlive)
	{
		for (int i = 0; i < particlesAlive; i++)
		{
			// Life fraction: 0 at birth, 1 at death.
			float f = 1 - particles[i].remainingLifetime / particles[i].startLifetime;

			Vector3 realStartPosition = InitiatorOffset + Initiator.GetCenterPosition();
			// Vector4 customData holds random XY offset for end position
			Vector3 realEndPosition = TargetOffset + Target + new Vector3(customData1[i].z, customData1[i].w);

			// Arc height is CurveOffset times 1-(2f-1)^2. It is zero at both ends and full at f
			// 0.5, and at f 0.25 it is 0.75 of full.
			particles[i].position = Vector3.Lerp(realStartPosition, realEndPosition, f) + Vector3.up * CurveOffset * (1 - Mathf.Pow(f * 2 - 1, 2));
		}
	}
}
