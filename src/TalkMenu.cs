/*
 * Lists the mission triggers that can currently be started, split into a primary group and an
 * "other" group, each sorted by Order and shown under its own header beside the familiar's sprite.
 * Choosing an entry locks the list and runs that trigger; Update unlocks the list once the
 * returned impulse finishes. Cancelling closes the menu and unlocks the base in-game menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TalkMenu : MonoBehaviour 
{
	public tk2dSprite FamiliarSprite;
	public tk2dSpriteAnimator FamiliarAnimator;
	public MenuList MenuList;
	public GameObject UpperPart;
	public GameObject PrimaryHeader;
	public GameObject OtherHeader;
	public tk2dSlicedSprite Background;
	public float PrimaryHeaderOffset;
	public float OtherHeaderOffset;
	public float UpperPartOffset;
	public float BackgroundAddSize = 100;
    protected MonsterVisuals monsterVisuals;

	protected List<MissionTrigger> primaryNodes = new List<MissionTrigger>();
	protected List<MissionTrigger> otherNodes = new List<MissionTrigger>();
    protected Vector3 originalFamiliarPos;
	
	protected ScriptImpulse currentImpulse;
	
	void Awake()
	{
		originalFamiliarPos = FamiliarSprite.transform.localPosition;
        monsterVisuals = FamiliarSprite.gameObject.AddComponent<MonsterVisuals>();
	}

	void Start()
	{
		MenuList.OnItemSelected = OnConfirmChoice;
		MenuList.OnSelectionCancelled = Close;
		gameObject.SetActive(false);
	}
	
	public void Open()
	{
		MenuList.Clear();
		
		// Copies the current familiar's sprite and animation library onto the display sprite; the
		// eagle familiar is drawn 10 units lower than the stored base position.
		FamiliarSprite.SetSprite(PlayerController.Instance.Monsters.Familiar.Sprite.spriteId);
		FamiliarAnimator.Library = PlayerController.Instance.Monsters.Familiar.GetComponent<tk2dSpriteAnimator>().Library;
		FamiliarAnimator.Play("idle");
		if (PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType == EFamiliar.Eagle)
		{
			FamiliarSprite.transform.localPosition = originalFamiliarPos + new Vector3(0, -10);
		}
		else
		{
			FamiliarSprite.transform.localPosition = originalFamiliarPos;
		}
        monsterVisuals.Init(PlayerController.Instance.Monsters.Familiar, FamiliarAnimator, true);
		
		UIController.Instance.ShadeLayer.Show(gameObject);
		
		primaryNodes.Clear();
		otherNodes.Clear();

		// Keeps only MissionTrigger nodes that have a viable node. Each one is inserted before the
		// first entry with a strictly greater Order, so triggers with equal Order stay in the
		// order they were found.
		foreach (var node in GameController.Instance.GlobalScript.StartingNodes)
		{
			if (node is MissionTrigger)
			{
				var trigger = (MissionTrigger)node;
				if (trigger.HasAnyViableNodes())
				{
					bool inserted = false;
					var list = trigger.IsPrimary ? primaryNodes : otherNodes;
					for (int i = 0; i < list.Count; i++)
					{
						if (trigger.Order < list[i].Order)
						{
						    list.Insert(i, trigger);
						    inserted = true;
						    break;
						}
					}
				
					if (!inserted)
					    list.Add(trigger);
				}
			}
		}
		
		int activeLines = 0;
		// Each line takes 16 units, plus 14 for the "other" header when that group is not empty.
		// With 2 primary and 1 other, the height is 62, primary lines sit at y = 31 and 15, and
		// the other line at 31 − 32 − 14 = −15.
		float totalHeight = (primaryNodes.Count + otherNodes.Count) * 16;
		if (otherNodes.Count > 0)
		    totalHeight += 14;
		
		PrimaryHeader.transform.localPosition = new Vector3(0, totalHeight / 2 + PrimaryHeaderOffset, -0.1f);
		foreach (var node in primaryNodes)
		{
			MenuList.AddTextItem(Utils.LocalizeString(node.MissionTitle)).transform.localPosition = new Vector3(0, totalHeight / 2 - activeLines * 16, -0.1f);
			activeLines += 1;
		}
		
		// The "other" header sits below the last primary line and is hidden when that group is
		// empty.
		OtherHeader.gameObject.SetActive(otherNodes.Count > 0);
		OtherHeader.transform.localPosition = new Vector3(0, totalHeight / 2 + OtherHeaderOffset - activeLines * 16, -0.1f);
		foreach (var node in otherNodes)
		{
			MenuList.AddTextItem(Utils.LocalizeString(node.MissionTitle)).transform.localPosition = new Vector3(0, totalHeight / 2 - activeLines * 16 - 14, -0.1f);
			activeLines += 1;
		}
		
		UpperPart.transform.localPosition = new Vector3(0, totalHeight / 2 + UpperPartOffset, -0.1f);
		// The background grows with the list height; only its width is kept.
		Background.dimensions = new Vector2(Background.dimensions.x, totalHeight + BackgroundAddSize);
		
		MenuList.Open(true);
	}
	
	private void Close()
    {
        monsterVisuals.Disable();
		UIController.Instance.ShadeLayer.Hide(gameObject);
		IngameMenuController.Instance.BaseMenu.MenuList.SetLocked(false);
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
		MenuList.Close();
	}
	
	void Update()
	{
		if (currentImpulse != null && currentImpulse.IsFinished())
		{
			currentImpulse = null;
			MenuList.SetLocked(false);
		}
	}
	
	private void OnConfirmChoice(MenuListItem menuItem)
	{
		// The index of the chosen item within the single list picks a node: indices below the
		// primary count map to primaryNodes, the next ones to otherNodes, and any later index
		// closes the menu.
		int selected = MenuList.Lists[0].IndexOf(menuItem);
		if (selected < primaryNodes.Count)
		{
			MenuList.SetLocked(true);
			currentImpulse = primaryNodes[selected].Trigger(false);
		}
		else if (selected - primaryNodes.Count < otherNodes.Count)
		{
			MenuList.SetLocked(true);
			currentImpulse = otherNodes[selected - primaryNodes.Count].Trigger(false);
		}
		else
		{
		    this.Close();
		}
	}
}
