/*
 * Each frame of contact, adds StreamVelocity over time to the player's stream velocity, capping
 * each axis at MaxStreamVelocity in size.
 */
using UnityEngine;

class WaterStream : Interactable
{
	public Vector2 StreamVelocity = Vector2.zero;
	public float MaxStreamVelocity = 1000f;

	public override bool CanInteract() { return false; }

	public override void PlayerContact()
	{
		Vector2 newVelocity = PlayerController.Instance.Physics.StreamVelocity + StreamVelocity * Time.deltaTime;
		// Each axis keeps its sign while its magnitude is clamped. Example: x 1200 with a cap of
		// 1000 becomes 1000, and −1200 becomes −1000.
		PlayerController.Instance.Physics.StreamVelocity = new Vector2(Mathf.Sign(newVelocity.x) * Mathf.Min(Mathf.Abs(newVelocity.x), MaxStreamVelocity), Mathf.Sign(newVelocity.y) * Mathf.Min(Mathf.Abs(newVelocity.y), MaxStreamVelocity));
	}
}
