/*
 * Each particle circles the initiator for the first 60% of its life, then flies past the target in
 * a downward-bowed arc. Per-particle custom data holds the random end offset and the orbit radius.
 */
using UnityEngine;

public class ParticleShieldingLeaves : ParticleActionModifier
{
	public float RandomTargetOffset;
	public float CurveOffset;
	public float PastTargetDistance;
	public float PastTargetOffset;
	public FloatRange RotationOffset;

	protected override void OnNewParticleCreated(int particleIndex)
	{
		if (RandomTargetOffset != 0)
		{
			float randomAngle = RandomPool.Instance.Range(-Mathf.PI, Mathf.PI);
			// x and y hold the random end offset and w holds a radius drawn from RotationOffset;
			// none of them is written when RandomTargetOffset is zero.
			customData1[particleIndex] = new Vector4(Mathf.Sin(randomAngle) * RandomTargetOffset, Mathf.Cos(randomAngle) * RandomTargetOffset, 0, RotationOffset.Random());
		}
	}

	protected override void UpdateParticles(int particlesAlive)
	{
		for (int i = 0; i < particlesAlive; i++)
		{
			float f = 1 - particles[i].remainingLifetime / particles[i].startLifetime;

			if (f < 0.6f)
			{
				// Two full turns in this phase, since the angle reaches 4 pi as f reaches 0.6.
				float angle = f / 0.6f * Mathf.PI * 4;
				// The orbit radius is custom data w, and x is mirrored by the initiator's
				// Direction.
				particles[i].position = Initiator.transform.position + new Vector3(Mathf.Sin(angle) * Initiator.Direction * customData1[i].w, -Mathf.Cos(angle) * customData1[i].w, -3);
			}
			else
			{
				// Remaps the last 40% of life to 0..1, so f 0.8 gives p 0.5.
				float p = (f - 0.6f) / 0.4f;
				Vector3 direction = (Target - Initiator.transform.position).normalized;
				Vector3 realStartPosition = Initiator.GetCenterPosition() + Vector3.down * customData1[i].w;
				// Vector4 customData holds random XY offset for end position
				Vector3 realEndPosition = Target + new Vector3(customData1[i].x, customData1[i].y) + direction * PastTargetDistance + Vector3.up * PastTargetOffset;

				// The path sags by CurveOffset at p 0.5. It ends PastTargetDistance beyond the
				// target along the initiator-to-target direction, raised by PastTargetOffset.
				particles[i].position = Vector3.Lerp(realStartPosition, realEndPosition, p) + Vector3.down * CurveOffset * (1 - Mathf.Pow(p * 2 - 1, 2));
			}
		}
	}
}
