using UnityEngine;

/// <summary>
/// Base class for objects the player interacts with. Subclasses override the virtual hooks below.
/// </summary>
public class Interactable : MonoBehaviour
{
	public bool Disabled { get; set; }

	/// <summary>
	/// If this bool is set, the interactable will only become active if the given bool is true. This is checked during start
	/// </summary>
	public string AppearBool;

	/// <summary>
	/// If this bool is set, the interactable will only be inactive if given bool is true. This is checked during start
	/// </summary>
	public string DisappearBool;

    /// <summary>
    /// A arbitrary int value used by some interactables
    /// </summary>
    [HideInInspector]
	public int ID = -1;

	public InteractableType InteractableType;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
        // Without a GameController instance, visibility is left untouched. Most subclasses use the
        // same guard.
        if (GameController.Instance == null)
        {
            return;
        }

        CheckVisibility();
	}

	public virtual void CheckVisibility()
	{
		// A null or empty name means no condition. A true DisappearBool hides the object even when
		// AppearBool is also true. The final branch re-enables the object, so a later call can
		// bring it back.
		if (DisappearBool != null && DisappearBool != string.Empty && ProgressManager.Instance.GetBool(DisappearBool))
		{
			gameObject.SetActive(false);
		}
		else if (AppearBool != null && AppearBool != string.Empty && !ProgressManager.Instance.GetBool(AppearBool))
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	protected virtual void Update()
	{
	}

	public virtual bool CanInteract()
	{
		return true;
	}

	public virtual string GetInteractTitle()
	{
		// Objects with an NPC component offer "Talk" instead of "Interact".
		if (GetComponent<NPC>() != null)
		{
			return Utils.LOCA("Talk", ELoca.UI);
		}
		return Utils.LOCA("Interact", ELoca.UI);
	}

	/// <summary>
	/// If this returns TRUE the game will not try to play the interaction animation. Typically this is not needed unless you open a ui window directly after the player interacted. In this case
	/// overriding this function and returning TRUE will prevent the animation to be played.
	/// </summary>
	public virtual bool ConsumesInteraction()
	{
		return false;
	}

	public virtual void Interact()
	{
		// The default interaction forwards to a ScriptOwner on the same object and does nothing
		// without one.
		ScriptOwner script = GetComponent<ScriptOwner>();
		if (script != null)
		{
			script.Interact();
		}
	}

    public virtual void TriggeredByAttack(AttackAbility attack)
    {

    }

    public virtual void PlayerContact()
	{
		ScriptOwner script = GetComponent<ScriptOwner>();
		if (script != null)
		{
			script.Touch();
		}
	}
}
