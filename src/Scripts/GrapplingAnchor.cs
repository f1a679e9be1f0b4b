using UnityEngine;

public class GrapplingAnchor : MonoBehaviour
{
	void Start()
	{
		// We need to wait till first update since the GameController wasn't created yet!
		if (GameController.Instance == null)
			return;

		// Anchors that start before GameController exists are never registered.
		GameController.Instance.GrapplingAnchors.Add(this);
	}

	public Vector3 GetGrapplingPosition()
	{
		return transform.position;
	}
}
