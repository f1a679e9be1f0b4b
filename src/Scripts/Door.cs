/*
 * A door locked to the current map's area. Interacting with a key in the inventory spends one key,
 * plays a fade-out or slide, and marks the door as activated on a minimap entry: either its own,
 * or a linked door's on another map. Until it starts opening, Update checks each frame whether
 * that entry is already activated and destroys the door if so, which keeps opened doors gone on
 * later visits. Without a key, the interaction is still consumed: a cancel sound plays and a popup
 * names the area whose key is needed.
 */
using UnityEngine;

public class Door : Interactable
{
	public enum EDoorType { FadeOut, Slide }

	public EDoorType DoorType;

	public AudioClip SFXOpenDoor;
	public AudioClip SFXSlide;
	public tk2dSprite Lock;
	public Vector3 SlideOffset = new Vector3(0, 64, 0);

	public string LinkedDoorMap;
	public int LinkedDoorId;
	public string ActivateBoolOnOpen = string.Empty;

	protected MapSettings mapSettings;
	protected bool isOpening;

	public override bool ConsumesInteraction() { return true; }

	public override bool CanInteract()
	{
		return (!isOpening);
	}

	public override void Interact()
	{
		base.Interact();

		InventoryItem invKey = PlayerController.Instance.Inventory.GetKey(mapSettings.MapData.MapArea);

		if (invKey != null)
		{
			PlayerController.Instance.Inventory.RemoveItem(invKey.Item, 1);

			UIController.Instance.Minimap.UpdateKeys();

			SFXController.Instance.PlaySFX(SFXOpenDoor, 1, 1);

			if (DoorType == EDoorType.FadeOut)
			{
				// The fade goes gray to white over 0.2 s, then white to transparent over 0.3 s
				// after a 0.2 s delay. The lock hides at 0.2 s, and the door is destroyed at 0.5
				// s, when the fade ends.
				ColorTween.StartTween(gameObject, Color.gray, Color.white, 0.2f, ColorTween.Type.Linear);
				ColorTween.QueueTween(gameObject, Color.white, new Color(1, 1, 1, 0), 0.3f, ColorTween.Type.Linear, 0.2f);
				Timer.StartTimer(gameObject, 0.2f, HideLock);
				Timer.StartTimer(gameObject, 0.5f, Disappear);
			}
			else
			{
				PositionTween.StartTween(gameObject, transform.position, transform.position + SlideOffset, 0.5f, PositionTween.Type.Accelerated, 0.5f);
				Timer.StartTimer(gameObject, 0.5f, PlaySlideSFX);
			}

			// With a linked map, activation is stored under LinkedDoorId on that map's entry,
			// matching what CheckIfDoorWasOpened reads.
			if (LinkedDoorMap != string.Empty)
			{
				PlayerController.Instance.Minimap.GetMapEntry(LinkedDoorMap).ActivateInteractable(LinkedDoorId);
			}
			else
			{
				PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
			}

			if (ActivateBoolOnOpen != string.Empty)
			{
				ProgressManager.Instance.SetBool(ActivateBoolOnOpen, true);
			}

			// Blocks further interaction through CanInteract and stops the per-frame opened check.
			isOpening = true;
		}
		else
		{
			// Interaction consumed by the door!
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);

			// Message about the locked door
			PopupController.Instance.ShowMessage(Utils.LOCA("Locked", ELoca.UI), string.Format(Utils.LOCA("{0} key required", ELoca.UI), mapSettings.MapData.MapArea.GetComponent<MapArea>().GetName()));
		}
	}

	void PlaySlideSFX()
	{
		SFXController.Instance.PlaySFX(SFXSlide, 1, 1);
	}

	void HideLock()
	{
		Lock.gameObject.SetActive(false);
	}

	void Disappear()
	{
		Destroy(gameObject);
	}

	protected override void Awake()
	{
		base.Awake();

		// Needs an object tagged MapSettings in the scene; the key lookup and locked message both
		// read its map data.
		mapSettings = GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>();

		if (GameController.Instance != null)
		{
			GameController.Instance.Doors.Add(this);
		}
	}

	protected override void Update()
	{
		// We need to wait till first update since the GameController wasn't created yet!
		if (GameController.Instance == null)
			return;

		if (!isOpening)
			CheckIfDoorWasOpened();
	}

	public void CheckIfDoorWasOpened()
	{
		if (PlayerController.Instance != null &&
			PlayerController.Instance.Minimap.CurrentEntry != null)
		{
			if (LinkedDoorMap != string.Empty)
			{
				if (PlayerController.Instance.Minimap.GetMapEntry(LinkedDoorMap).IsInteractableActivated(LinkedDoorId))
				{
					Destroy(this.gameObject);
				}
			}
			else if (PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID))
			{
				Destroy(this.gameObject);
			}
		}
	}
}
