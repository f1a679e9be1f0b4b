/*
 * Item types shown in menus and the inventory. BaseItem supplies defaults for name, price text,
 * icon, type label and tooltip. Subclasses override the icon, the type, the tooltip, and whether
 * the item can be used from the inventory. CraftBox turns Use into a chain: a confirm popup, a 0.1
 * s timer, a random draw from reward pools unlocked by the keeper rank, a rewards popup, and
 * removal of one box. Either popup outcome ends the inventory's consumable action.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseItem : Referenceable, IMenuListDisplayable
{
	public string Name;
	public int Price;


	public virtual string GetIcon()
	{
        return "icon_weapon";
	}

	public virtual string GetName()
	{
		return Utils.LocalizeString(Name, true);
	}

    public virtual string GetItemType()
    {
        return "undefined";
    }

	/// <summary>
	/// The price followed by a gold-formatted "G", so Price 150 gives "150" and then the formatted
	/// G.
	/// </summary>
	public string GetInfoText()
	{
        return Price.ToString() + GameDefines.FormatTextAsGold("G", true);
	}

	public string GetIconInfo()
	{
		return string.Empty;
	}
	
	public virtual string GetTooltip (int variation)
	{
		return "";
	}

    public virtual bool CanUseInInventory()
    {
        return false;
    }

    public virtual void Use()
    {
    }

    public virtual string BaseName
    {
        get { return Name; }
    }
}

public class Catalyst : BaseItem
{
    public string Icon;
    public GameObject BaseMonster;
    public GameObject EvolveMonster;

    public override string GetIcon()
    {
        return Icon;
    }

    public override string GetItemType()
    {
        return Utils.LOCA("Catalyst", ELoca.UI);
    }

    public override string GetTooltip(int variation)
    {
        return Utils.LOCA("Required to evolve certain monsters", ELoca.ItemDescription);
    }
}

public class CombatConsumable : BaseItem
{
    public GameObject EffectAction;
    public string Icon = "icon_potion";
    public string Description;
    public bool RetreatItem = false;

    public virtual void Use(Monster target)
    {
    }

    public override string GetIcon()
    {
        return Icon;
    }

    public override string GetItemType()
    {
        return Utils.LOCA("Consumable", ELoca.UI);
    }

    /// <summary>
    /// A non-empty Description is localized and returned. Otherwise the tooltip is built from the
    /// revive, heal and debuff-removal components on EffectAction, in that order, each passed that
    /// object's BaseAction. The result is empty when none of them is present.
    /// </summary>
    public override string GetTooltip(int variation)
    {
        if (Description != string.Empty)
        {
            return Utils.LocalizeString(Description, true);
        }

        string tooltipString = string.Empty;

        ActionHeal healAction = EffectAction.GetComponent<ActionHeal>();
        ActionRevive reviveAction = EffectAction.GetComponent<ActionRevive>();

        if (reviveAction != null)
        {
            tooltipString += reviveAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
        }

        if (healAction != null)
        {
            tooltipString += healAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
        }

        ActionRemoveDebuff removeDebuffAction = EffectAction.GetComponent<ActionRemoveDebuff>();
        if (removeDebuffAction != null)
        {
            tooltipString += removeDebuffAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
        }

        return tooltipString;
    }
}

public class Consumable : BaseItem
{
    public string Icon = "icon_potion";
    public string Description;

    /// <summary>
    /// Consumables ask for a target monster by default. CraftBox overrides this to false.
    /// </summary>
    public virtual bool NeedsTarget
    {
        get
        {
            return true;
        }
    }
    
    public virtual bool CanBeUsedOnMonster(Monster monster)
    {
        return true;
    }

    public virtual void Use(Monster monster)
    {
    }

    public override bool CanUseInInventory()
    {
        return true;
    }

    public override string GetIcon()
    {
        return Icon;
    }

    public override string GetItemType()
    {
        return Utils.LOCA("Consumable", ELoca.UI);
    }

    public override string GetTooltip(int variation)
    {
        return Utils.LocalizeString(Description, true);
    }
    
}

public class CraftBox : Consumable
{
	public List<RewardDefine> Rewards;

	public AudioClip SFXGetReward;

    public override bool NeedsTarget
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// This parameterless Use is the untargeted path. Confirming runs ConfirmOpen and cancelling
    /// runs CancelOpen.
    /// </summary>
    public override void Use()
    {
		PopupController.Instance.ShowRequest(GetName(), string.Format(Utils.LOCA("Open {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(GetName(), false)), ConfirmOpen, CancelOpen, false);
    }

	protected void ConfirmOpen()
	{
		// The reward is granted 0.1 s later, through a timer attached to the inventory's
		// GameObject.
		Timer.StartTimer(PlayerController.Instance.Inventory.gameObject, 0.1f, GrantReward, false);
	}

	protected void GrantReward()
	{
		List<GameObject> rareRewards = new List<GameObject>();
		List<GameObject> commonRewards = new List<GameObject>();

		List<InventoryItem> items = new List<InventoryItem>();
		List<InventoryItem> rewards = new List<InventoryItem>();
		
		// Every define whose Rank is at or below the keeper rank adds its lists to the pools, so a
		// higher rank draws from the union of more defines.
		foreach (RewardDefine reward in Rewards)
		{
			if (PlayerController.Instance.Rank.GetKeeperRank() >= reward.Rank)
			{
				rareRewards.AddRange(reward.RareRewards);
				commonRewards.AddRange(reward.CommonRewards);
			}
		}

		// Random.Range with int bounds excludes the upper bound, giving an index from 0 to Count -
		// 1, so both pools need at least one entry. One rare pick goes to items and one common
		// pick goes to rewards.
		CombatController.Instance.AddRewardItem(items, rareRewards[Random.Range(0, rareRewards.Count)].GetComponent<BaseItem>(), 1, 0);
		CombatController.Instance.AddRewardItem(rewards, commonRewards[Random.Range(0, commonRewards.Count)].GetComponent<BaseItem>(), 1, 0);


		// Half the time a second common pick is added, so the popup shows one rare item and one or
		// two common ones.
		if (Random.Range(0f, 1f) < 0.5f)		
		{
			CombatController.Instance.AddRewardItem(rewards, commonRewards[Random.Range(0, commonRewards.Count)].GetComponent<BaseItem>(), 1, 0);
		}

		SFXController.Instance.PlaySFX(SFXGetReward, 0.5f, 1f);
		UIController.Instance.PopupController.ShowRewards(rewards, items, 0, ConfirmReceiveItem, true, false);
		// One box leaves the inventory once the rewards popup has been requested.
		PlayerController.Instance.Inventory.RemoveItem(this, 1, 0);
	}

	protected void ConfirmReceiveItem()
	{
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}

	protected void CancelOpen()
	{
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}

	/// <summary>
	/// One reward tier: the minimum keeper rank and the item prefabs it adds to the common and rare
	/// pools.
	/// </summary>
	[System.Serializable]
	public struct RewardDefine
	{
		public EKeeperRank Rank;
		public List<GameObject> CommonRewards;
		public List<GameObject> RareRewards;
	}
}

public class CraftMaterial : BaseItem
{
	/// <summary>
	/// Edited in the inspector as a text area two to five lines tall.
	/// </summary>
	[TextAreaAttribute(2, 5)]
    public string Description;

	public override string GetIcon()
	{
		return "icon_craftable";
	}

    public override string GetItemType()
    {
        return Utils.LOCA("Craft Material", ELoca.UI);
    }

	public override string GetTooltip(int variation)
	{
		return Utils.LocalizeString(Description, true);
	}
}
