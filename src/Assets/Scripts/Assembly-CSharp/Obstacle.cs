/*
 * Handles an obstacle that attacks destroy, and the record that keeps it gone. A hit plays a
 * particle effect, fades the obstacle over 0.75 s and then destroys it. It also marks the
 * obstacle's ID as activated in the current minimap entry. On Start, ValidateObstacle removes an
 * obstacle whose ID is already marked, so destroyed obstacles stay gone when the area is entered
 * again.
 */
using UnityEngine;

public class Obstacle : Interactable
{
	public GameObject DestroyParticleEffect;

	public bool IsBeingDestroyed { get; protected set; }

	public override bool CanInteract()
	{
		return false;
	}

	public override void TriggeredByAttack(AttackAbility attack)
	{
		if (!IsBeingDestroyed)
		{
			DestroyObstacle(attack);
		}
	}

	public virtual void DestroyObstacle(AttackAbility attack)
	{
		if (!IsBeingDestroyed)
		{
			GameObject gameObject = Utils.InstantiateInLevel(DestroyParticleEffect);
			// The effect is placed 2 units toward the camera so it draws in front of the obstacle.
			gameObject.transform.position = base.transform.position + Vector3.back * 2f;
			ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.75f);
			Timer.StartTimer(base.gameObject, 0.75f, FinishAnimation);
			IsBeingDestroyed = true;
		}
		// The activation is recorded on every call, even when the destroy animation is already
		// running.
		PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
	}

	private void FinishAnimation()
	{
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Returns false when the obstacle was removed because it had already been cleared.
	/// </summary>
	public virtual bool ValidateObstacle()
	{
		if (PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID))
		{
			Object.Destroy(base.gameObject);
			return false;
		}
		return true;
	}

	protected override void Start()
	{
		base.Start();
		if (!(GameController.Instance == null))
		{
			ValidateObstacle();
		}
	}
}
