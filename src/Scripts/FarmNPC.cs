using UnityEngine;
using System.Collections.Generic;

public class FarmNPC : Interactable
{
	internal const string kInsideFarmLayerName = "MonsterFarm";

	// Custom references
	public GameObject FarmRoot;

	// Runtime-configured references
	private LayerMask insideFarmLayerMask;
	private LayerMask outsideFarmLayerMask;

	// Settings
	public int VisibleMonsterCount = 50; // Should be based on wander range, but this is easier to understand

	// Runtime variables
	private List<string> DialogueQueue = new List<string>();
	private List<string> MenuOptions = new List<string>();
	protected List<float> AvailableZOffsets = new List<float>();
	
	private ELanguage cachedLanguage;

	public override bool ConsumesInteraction() { return true; }

	protected override void Start()
	{
		// We need to wait till first update since the GameController wasn't created yet!
		if (GameController.Instance == null)
			return;

		base.Start();

		UpdateOptionLocalisation(true);

		// There is one depth slot per visible monster: 50 slots give z values 1.1, 1.2 ... 6.0.
		// The number of free slots caps how many monsters are shown.
		for (int i = 0; i < VisibleMonsterCount; ++i)
		{
			AvailableZOffsets.Add(1.1f + i * 0.1f);
		}

		insideFarmLayerMask = 1 << LayerMask.NameToLayer(kInsideFarmLayerName);
		// The player's collision mask is captured here and given back to monsters when they leave
		// the farm.
		outsideFarmLayerMask = PlayerController.Instance.Physics.CollisionMask;
		
		// Make sure all existing monsters are visible & have proper placement
		var allMonsters = PlayerController.Instance.Monsters.FarmMonsters;
		// Once the slots run out, the remaining monsters are left untouched.
		foreach (var monster in allMonsters)
		{
			SetMonsterVisibleAtFarm(monster);
		}
	}

	/// <summary>
	/// Releases every farm monster when the farm goes away, so none stay active with the farm-only
	/// collision mask.
	/// </summary>
	private void OnDestroy()
	{
		if (GameController.Instance == null)
			return;

		// Make sure all still-visible monsters are properly removed from the farm
		var allMonsters = PlayerController.Instance.Monsters.FarmMonsters;
		foreach (var monster in allMonsters)
		{
			SetMonsterInvisibleAtFarm(monster);
		}
	}

	public void SetMonsterVisibleAtFarm(Monster monster)
	{
		// Assign monster to this farm if we have room
		if (AvailableZOffsets.Count > 0)
		{
			// Determine appropriate vertical position to rest on ground
			LayerMask groundLayers = insideFarmLayerMask;
			RaycastHit2D ground = Utils.CheckForGround(groundLayers, FarmRoot.transform.position, 0, 256);
			// Rests the sprite on the ground. For example, ground y 100 and a sprite 31 tall give
			// 100 + 16 + FlyingOffset.
			float verticalPos = ground.point.y + Mathf.Ceil(monster.Sprite.GetUntrimmedBounds().size.y / 2.0f) + monster.FlyingOffset;

			// Determine appropriate horizontal and depth positions
			Vector3 farmPosition = new Vector3
			{
				x = Random.Range(FarmRoot.transform.position.x - 120.0f, FarmRoot.transform.position.x + 120.0f),
				y = verticalPos,
				z = AvailableZOffsets[0],
			};

			// Instate the monster!
			monster.gameObject.SetActive(true);
			monster.Physics.CollisionMask = insideFarmLayerMask; // We don't want them falling out of the farm.
			monster.Physics.SetPosition(farmPosition);
			monster.FarmRoot = FarmRoot;

			// Slots are taken from the front. Freed slots go to the back, so depth order is not
			// kept.
			AvailableZOffsets.RemoveAt(0);
		}
	}

	public void SetMonsterInvisibleAtFarm(Monster monster)
	{
		// Dont do any work if this wasn't a valid farm member in the first place
		if (monster == null)
			return;

		// Hide the monster, free up their layer, and reclaim the Z-axis slot
		monster.gameObject.SetActive(false);
		monster.Physics.CollisionMask = outsideFarmLayerMask;
		monster.FarmRoot = null;

		// This relies on the monster's z being unchanged since it was placed.
		AvailableZOffsets.Add(monster.transform.position.z);
	}

	public void TryMakeAnyQueuedMonstersVisible()
	{
		// We don't need to bother if the farm is under-utilized
		var allMonstersOnFarm = PlayerController.Instance.Monsters.FarmMonsters;
		int fullCapacity = allMonstersOnFarm.Count;
		// Below VisibleMonsterCount, every monster already has a slot, so nothing can be waiting.
		if (fullCapacity >= VisibleMonsterCount)
		{
			int numAvailableSlots = AvailableZOffsets.Count;
			if (numAvailableSlots == 0)
				return;

			// Add un-added monsters into the farm
			for (int monsterIndex = fullCapacity - 1; monsterIndex >= 0; --monsterIndex) // Reverse order so oldest Monsters get placed into empty farm slots first
			{
				if (allMonstersOnFarm[monsterIndex].IsVisibleInsideMonsterFarm() == false)
				{
					SetMonsterVisibleAtFarm(allMonstersOnFarm[monsterIndex]);

					--numAvailableSlots;
					if (numAvailableSlots == 0)
						break;
				}
			}
		}
	}

	// Interactions
	public override void Interact()
	{
		// Clearing the queue keeps lines left over from an interrupted talk from replaying.
		DialogueQueue.Clear();

		if (ProgressManager.Instance.GetBool("SpokeToFarmer"))
		{
			AddDialogueToQueue(Utils.LOCA("Howdy and good day to you, young Keeper! Do you want to take use of our services today?", ELoca.Dialogue));
		}
		else
		{
			AddDialogueToQueue(Utils.LOCA("Howdy and good day to you, young Keeper!", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("You look like you've been travelling all day, why don't you stop for a moment and take rest?", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("This little establishment you see before you is the Monster Farm of the Sanctuary.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("Never heard of it? Wouldn't be surprised. We're a bit off the beaten path, so most Stronghold folks never come around here.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("Anyway, if you've got too many Monsters and you're losing track of the lot of them, this is just the place to go.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("That's the whole point of our farm. There's no charge, no matter how long you keep your Monsters here.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("You don't get anything from me either, though.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("Just to let you know, since some folks seem to mix our farm up with the Monster army.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("Not all Keepers think very much of that Monster army either, by the way.", ELoca.Dialogue));
			AddDialogueToQueue(Utils.LOCA("We're more like a Monster day care. They get enough space to roam around and all, don't you worry.", ELoca.Dialogue));

			// The long introduction plays only once; later visits get the short greeting.
			ProgressManager.Instance.SetBool("SpokeToFarmer", true);
		}

		ShowDialogue();
	}

	public void ReturnFromMonsterSelector()
	{
		ShowMenu();

		// Coming back from picking up puts the cursor on "Pick up monster".
		if (IngameMenuController.Instance.MonsterSelector.CurrentSelectType == MonsterSelector.MonsterSelectType.SelectPickupFromFarm)
		{
			UIController.Instance.MultiChoicePopup.MenuList.SelectByIndex(1, false);
		}
	}

	// Flow control
	private void AddDialogueToQueue(string text)
	{
		DialogueQueue.Add(text);
	}
	
	private void ShowDialogue()
	{
		if (DialogueQueue.Count > 0)
		{
			DialogueView.Instance.Open(GetComponent<NPC>(), DialogueQueue[0], string.Empty, DialogueFinished);
			// Each finished line calls back here for the next one. The menu opens once the queue
			// is empty.
			DialogueQueue.RemoveAt(0);
		}
		else
		{
			ShowMenu();
		}
	}
	
	private void ShowMenu()
	{
		UpdateOptionLocalisation(false);
		// Options are rebuilt here if the language changed since the last opening.
		UIController.Instance.MultiChoicePopup.Open(true, OnChoiceSelected, Utils.LOCA("Monster Farm", ELoca.UI), 0, MenuOptions.ToArray());
	}

	/// <summary>
	/// Index 2 (Cancel) does nothing, which closes the flow.
	/// </summary>
	void OnChoiceSelected(int index)
	{
		// Leave monster
		if (index == 0)
		{
			IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectLeaveAtFarm, gameObject);
		}
		// Retrieve monster
		else if (index == 1)
		{
			IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectPickupFromFarm, gameObject);
		}
	}

	void DialogueFinished()
	{
		ShowDialogue();
	}

	private void UpdateOptionLocalisation(bool bForceUpdate)
	{
		ELanguage currentLanguage = OptionsManager.Instance.GetLanguage();
		if (bForceUpdate || currentLanguage != cachedLanguage)
		{
			MenuOptions.Clear();
			MenuOptions.Add(Utils.LOCA("Leave monster", ELoca.UI));
			MenuOptions.Add(Utils.LOCA("Pick up monster", ELoca.UI));
			MenuOptions.Add(Utils.LOCA("Cancel", ELoca.UI));

			cachedLanguage = currentLanguage;
		}
	}
}
