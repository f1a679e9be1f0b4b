using UnityEngine;

/// <summary>
/// Item menu containing all the combat consumables of the player
/// </summary>
public class CombatItemMenu : MonoBehaviour
{
    /// <summary>
    /// The ui header
    /// </summary>
    public tk2dTiledSprite Header;

    /// <summary>
    /// The ui background
    /// </summary>
    public tk2dSlicedSprite Background;

    /// <summary>
    /// The menu list
    /// </summary>
    public MenuList MenuList;

    /// <summary>
    /// The border size (left/right - top/bottom)
    /// </summary>
    public Vector2 BorderSize;

    /// <summary>
    /// Gets a value indicating whether this instance is open.
    /// </summary>
    public bool IsOpen { get; protected set; }


    /// <summary>
    /// Initialize component
    /// </summary>
    protected void Start()
    {
        // Startup ends hidden. CombatUIController activates this object in its Awake, so Awake has
        // run by the time Start turns it off again.
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Show the item menu
    /// </summary>
    public void Open()
    {
        IsOpen = true;
        MenuList.Clear();
        foreach (InventoryItem consumable in PlayerController.Instance.Inventory.CombatConsumables)
        {
            MenuListItem item = MenuList.AddDisplayable(consumable);
            // Each item starts enabled. The checks below run in order, and a later SetDisabled
            // overrides an earlier one, so the retreat rule wins over both revive rules.
            item.SetDisabled(false);

            // Disable in Infinity Arena
            bool isRevive = consumable.CombatConsumable != null && consumable.CombatConsumable.EffectAction != null && consumable.CombatConsumable.EffectAction.GetComponent<ActionRevive>() != null;
            // Revive items are capped per Infinity Arena encounter. For example, with
            // MaxReviveItems 3 and 3 already used, the item is disabled.
            if (CombatController.Instance.CurrentEncounter.IsInfinityArena && isRevive)
            {
                if (CombatController.Instance.InfinityArenaNPC.ReviveItemsUsed >= CombatController.Instance.InfinityArenaNPC.MaxReviveItems)
                {
                    item.SetDisabled(true);
                }
            }

            if (CombatController.Instance.CurrentEncounter.IsOnlineBattle && isRevive) {
                item.SetDisabled(true);
            }

            // Every entry in CombatConsumables is expected to hold a CombatConsumable Item.
            if ((consumable.Item as CombatConsumable).RetreatItem)
            {
                item.SetDisabled(!CombatController.Instance.CurrentEncounter.CanRetreat);
            }
        }

        MenuList.Open();

        // Register events
        MenuList.OnItemHovered = OnItemHovered;
        MenuList.OnSelectionCancelled = OnSelectionCancelled;
        MenuList.OnItemSelected = OnItemSelected;

        // Setup Ui size
        Background.dimensions = MenuList.TotalSize + BorderSize;
        // The header is inset by 3 units on each side. A background 100 wide gives a header 94
        // wide.
        Header.dimensions = new Vector2(Background.dimensions.x - 2 * 3, Header.dimensions.y);
    }


    /// <summary>
    /// Close the item menu
    /// </summary>
    public void Close()
    {
        IsOpen = false;
        MenuList.Close();
        // Also closes the tooltip that hovering opened.
        CombatUIController.Instance.ItemTooltip.Close();
    }


    /// <summary>
    /// Event handler when no item is selected
    /// </summary>
    protected void OnSelectionCancelled()
    {
        // Go back to action selection
        CombatController.Instance.CancelItemSelection();
        Close();
    }


    /// <summary>
    /// Eventhandler when an item is hovered
    /// </summary>
    /// <param name="item">The menu item</param>
    protected void OnItemHovered(MenuListItem item)
    {
        CombatUIController.Instance.ItemTooltip.Open(((InventoryItem)item.Displayable).Item);

        // Preview action
        if (((InventoryItem)item.Displayable).CombatConsumable.EffectAction != null)
        {
            CombatController.Instance.PreviewAction(((InventoryItem)item.Displayable).CombatConsumable.EffectAction.GetComponent<BaseAction>());
        }
        else
        {
            CombatController.Instance.PreviewAction(null);
        }
    }


    /// <summary>
    /// Eventhandler when an item was selected and should be used
    /// </summary>
    /// <param name="item">The menu item</param>
    protected void OnItemSelected(MenuListItem item)
    {
        // Use item
        InventoryItem invItem = (InventoryItem)item.Displayable;
        // The list is locked before the request, so no other item can be picked meanwhile. Nothing
        // in this class unlocks it.
        this.MenuList.SetLocked(true);
        if (invItem.CombatConsumable.RetreatItem)
        {
            CombatController.Instance.RequestRetreat();
        }
        else
        {
            CombatController.Instance.SelectAction((((InventoryItem)item.Displayable).CombatConsumable).EffectAction.GetComponent<BaseAction>());
        }
    }
} // end of CombatItemMenu
