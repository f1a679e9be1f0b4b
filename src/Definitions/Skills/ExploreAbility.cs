/*
 * Base for abilities used while exploring. It provides a localized name and description and
 * virtual hooks. Their defaults make an ability ground-only, usable both in and out of water,
 * ended by transitions and never finished on its own.
 */
using UnityEngine;

public abstract class ExploreAbility : MonoBehaviour
{
	public Vector3 PlayerOffset;

	public string Name;
	[TextArea(3, 30)]
	public string Description;

	public string GetName()
	{
		return Utils.LocalizeString(Name);
	}

	public string GetDescription()
	{
		return Utils.LocalizeString(Description);
	}

	public virtual bool EndActionOnGrounded
	{
		get { return false; }
	}

	public virtual void OnPlayerJump() {}

	public virtual void StartAction() { }
	public virtual void FinishAction() {}
	public virtual void PressInteract() { }
	public virtual void RemoveRemainings() { }

	public virtual bool IsFinished() { return false; }
	public virtual void UpdateAction() { }
	public virtual bool CanUseInAir()
	{
		return false;
	}

	public virtual bool CanBeUsed()
	{
		return true;
	}

	public virtual bool CanUseInWater() { return true; }
	public virtual bool CanUseOutsideWater() { return true; }
	public virtual bool EndOnTransition() { return true; }

	/// <summary>
	/// PlayerOffset is written for facing right, and x is mirrored by the player's Direction: (8,4)
	/// becomes (-8,4) when Direction is -1.
	/// </summary>
	public virtual Vector3 GetPlayerOffset()
	{
		var offset = PlayerOffset;
		offset.x *= PlayerController.Instance.Direction;
		return offset;
	}
}
