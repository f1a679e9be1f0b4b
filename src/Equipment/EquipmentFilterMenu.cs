/// <summary>
/// Offers a list of stat categories for filtering equipment and answers, for each item, whether it
/// passes the chosen category. The menu items are added in the same order as EFilterType, so the
/// selected list index is cast straight to the enum. Choosing a category stores it, unlocks the
/// equipment inventory, reopens it and refreshes the filter button. Cancelling only unlocks the
/// inventory and closes.
/// </summary>
public class EquipmentFilterMenu : UnityEngine.MonoBehaviour
{
    public MenuList Menu;
    public tk2dSlicedSprite Background;
    public tk2dTiledSprite Header;

    public EFilterType CurrentFilter { get; set; }

    private void Awake()
    {
        // Plain assignment replaces any handlers already on the list rather than adding to them.
        Menu.OnItemSelected = new MenuList.ItemSelectedFunction(OnItemSelected);
        Menu.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnSelectionCancelled);
    }

    private void Start()
    {
        AddFilterMenuItems();
        // The list is rebuilt on each language change so the labels follow the new language; Clear
        // runs first so items don't double.
        OptionsManager.Instance.OnLanguageChanged += AddFilterMenuItems;
    }

    private void AddFilterMenuItems()
    {
        Menu.Clear();

        // Order must match EFilterType: the "Mana" item at index 4 maps to MaxMana and "Mana
        // Regeneration" at index 5 maps to ManaRegen.
        Menu.AddTextItem(Utils.LOCA("Attack", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Magic", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Defense", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Health", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Mana", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Mana Regeneration", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Critical Chance", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Critical Damage", ELoca.UI));
        Menu.AddTextItem(Utils.LOCA("Utility", ELoca.UI));

        Utils.AdjustSizeToMenu(Menu, Background, Header);
    }

    public void Open()
    {
        Menu.Open();
    }

    private void Close()
    {
        Menu.Close();
    }

    private void OnItemSelected(MenuListItem menuItem)
    {
        CurrentFilter = (EFilterType)Menu.CurrentIndex;

        IngameMenuController.Instance.Equipment.InventoryEquipment.SetLocked(false);
        IngameMenuController.Instance.Equipment.OpenInventoryMenu();
        IngameMenuController.Instance.Equipment.UpdateFilterButton();

        Close();
    }

    private void OnSelectionCancelled()
    {
        IngameMenuController.Instance.Equipment.InventoryEquipment.SetLocked(false);
        Close();
    }

    /// <summary>
    /// Returns whether the equipment has a positive value for the current category; None or any
    /// other value lets everything through.
    /// </summary>
    public bool FilterEquipment(Equipment equipment)
    {
        switch (CurrentFilter)
        {
            case EFilterType.Attack:
                return equipment.Attack > 0;
            case EFilterType.Magic:
                return equipment.Magic > 0;
            case EFilterType.Defense:
                return equipment.Defense > 0;
            case EFilterType.Health:
                return equipment.Health > 0;
            case EFilterType.MaxMana:
                return equipment.Mana > 0;
            case EFilterType.ManaRegen:
                return equipment.ManaRegeneration > 0;
            case EFilterType.CritChance:
                return equipment.CritChance > 0.0f;
            case EFilterType.CritDamage:
                return equipment.CritDamage > 0.0f;
            case EFilterType.Utility:
                // Utility passes on any positive heal, dodge or damage bonus, or on any of the
                // four listed equipment subclasses even with no bonus.
                return (equipment.HealBonus > 0.0f || equipment.DodgeChance > 0.0f || equipment.DamageBonus > 0.0f
                    || equipment is EquipmentAddBuff || equipment is EquipmentHeal || equipment is EquipmentShield
                    || equipment is EquipmentCharge);
            default:
                return true;
        }
    }

    public enum EFilterType
    {
        Attack,
        Magic,
        Defense,
        Health,
        MaxMana,
        ManaRegen,
        CritChance,
        CritDamage,
        Utility,

        /// <summary>
        /// Has no menu item, so it can't be picked from this list.
        /// </summary>
        None
    }
}
