/*
 * Owns the per-action InputEntry list for player 0, answers the game's input queries, and drives
 * mouse interaction with menus. Awake registers one entry per EInputType. Each frame, Update first
 * ticks every entry, which clears its consumed flag and advances its hold timer. When the mouse
 * moves or a refresh was requested, Update then moves menu selection to the hovered item and
 * forwards the movement to other panels, and on a left-button release it activates the hovered
 * item. Query methods delegate to the entries, so a press reported and consumed by one caller is
 * hidden from later callers in the same frame. The Rewired player is fetched in Start, so mouse
 * queries and CurrentlyUsingKeyboard need Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class InputController : MonoBehaviour
{
    /// <summary>
    /// True only when the last controller Rewired saw in use is the keyboard. A mouse, a gamepad,
    /// or no activity at all gives false.
    /// </summary>
    public bool CurrentlyUsingKeyboard
    {
        get
        {
            Controller lastActiveController = rewiredPlayer.controllers.GetLastActiveController();

            if (lastActiveController == null)
            {
                return false;
            }

            return lastActiveController.type == ControllerType.Keyboard;
        }
    }

    /// <summary>
    /// Rewired action names for the mouse, which are read directly from the player rather than
    /// through an entry.
    /// </summary>
    public const string kLeftMouseButtonAction = "MouseLeftButton";
    public const string kMouseHorizontalAction = "MouseHorizontal";
    public const string kMouseVerticalAction = "MouseVertical";

    /// <summary>
    /// Mouse hold-to-repeat state: whether repeating has begun, and the seconds held since the last
    /// reported repeat.
    /// </summary>
    bool bIsContinuousMouseInput = false;
    float continuousMouseDownTime = 0f;
    /// <summary>
    /// Set by ForceMouseSelectionUpdate and cleared by the next Update after it runs the hover
    /// logic once without mouse motion.
    /// </summary>
    bool bForceMouseSelectionUpdate = false;
    Player rewiredPlayer;

    void Awake()
    {
        // Each EInputType is registered once. Up and Down share the Vertical action, and Left and
        // Right share Horizontal; they are told apart by the sign of the threshold, +0.3 for Up
        // and Right and -0.3 for Down and Left. A threshold of 0 makes an entry a plain button.
        entries = new List<InputEntry>();
        entries.Add(new InputEntry(EInputType.Confirm, "Confirm", 0f));
        entries.Add(new InputEntry(EInputType.Cancel, "Cancel", 0f));
        entries.Add(new InputEntry(EInputType.Jump, "Jump", 0f));
        entries.Add(new InputEntry(EInputType.Interact, "Interact", 0f));
        entries.Add(new InputEntry(EInputType.Menu, "Menu", 0f));
        entries.Add(new InputEntry(EInputType.Up, "Vertical", 0.3f));
        entries.Add(new InputEntry(EInputType.Down, "Vertical", -0.3f));
        entries.Add(new InputEntry(EInputType.Left, "Horizontal", -0.3f));
        entries.Add(new InputEntry(EInputType.Right, "Horizontal", 0.3f));
        entries.Add(new InputEntry(EInputType.RightMonster, "RightMonster", 0f));
        entries.Add(new InputEntry(EInputType.LeftMonster, "LeftMonster", 0f));
        entries.Add(new InputEntry(EInputType.BuffInfo, "BuffInfo", 0f));
        entries.Add(new InputEntry(EInputType.Map, "Map", 0f));
        entries.Add(new InputEntry(EInputType.ToggleDirectKeyboardInput, "ToggleDirectKeyboardInput", 0f));

        GetInputEntry(EInputType.Confirm).InputConsumeable = true;
        GetInputEntry(EInputType.Cancel).InputConsumeable = true;
        GetInputEntry(EInputType.Interact).InputConsumeable = true;
    }

    void Start()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Translates an input type to the Rewired action name registered for it in Awake, which lets
    /// ButtonView find the binding. Both directions of an axis share one name, and an unlisted type
    /// gives an empty string.
    /// </summary>
    public static string GetActionMapping(EInputType inputType)
    {
        switch (inputType)
        {
            case EInputType.Confirm:
                return "Confirm";
            case EInputType.Cancel:
                return "Cancel";
            case EInputType.Interact:
                return "Interact";
            case EInputType.Menu:
                return "Menu";
            case EInputType.RightMonster:
                return "RightMonster";
            case EInputType.LeftMonster:
                return "LeftMonster";
            case EInputType.Left:
                return "Horizontal";
            case EInputType.Right:
                return "Horizontal";
            case EInputType.Up:
                return "Vertical";
            case EInputType.Down:
                return "Vertical";
            case EInputType.BuffInfo:
                return "BuffInfo";
            case EInputType.Map:
                return "Map";
            case EInputType.Jump:
                return "Jump";
            case EInputType.ToggleDirectKeyboardInput:
                return "ToggleDirectKeyboardInput";
        }

        return string.Empty;
    }

    public static InputController Instance
    {
        get
        {
            // Resolved through GameController on every access rather than cached, so
            // GameController.Instance must already be set.
            return GameController.Instance.InputController;
        }
    }

    /// <summary>
    /// Keeps the sign convention, so 0.5 gives Up and Right +0.5 and Down and Left -0.5. A value of
    /// 0 would turn all four into button reads in InputEntry.
    /// </summary>
    public void UpdateAxisTreshold(float value)
    {
        GetInputEntry(EInputType.Up).AxisTreshhold = value;
        GetInputEntry(EInputType.Down).AxisTreshhold = -value;
        GetInputEntry(EInputType.Left).AxisTreshhold = -value;
        GetInputEntry(EInputType.Right).AxisTreshhold = value;
    }

    void Update()
    {
        // Ticking entries first clears the previous frame's consumed flags, so the mouse handling
        // below can consume Confirm for this frame.
        foreach (InputEntry entry in entries)
        {
            entry.Update();
        }

        if (bForceMouseSelectionUpdate || GetMouseHorizontalAxis() != 0f || GetMouseVerticalAxis() != 0f)
        {
            bForceMouseSelectionUpdate = false;

            // Mouse motion on either axis, or a pending forced update, shows the cursor again,
            // since key presses in InputEntry hide it.
            if (!Cursor.visible)
            {
                Cursor.visible = true;
            }

            // Scans the menu stack from index 0. The first selecting, unlocked list whose hovered
            // item differs from its selection takes the hover and ends the scan.
            for (int i = 0; i < MenuList.MenuStack.Count; i++)
            {
                MenuList menuList = MenuList.MenuStack[i];

                if (menuList.IsSelecting && !menuList.IsLocked)
                {
                    MenuListItem hoveredItem = Utils.GetHoveredMenuItem(menuList);

                    // Hovering item in same menu list
                    if (hoveredItem != null
                        && hoveredItem != menuList.CurrentSelected)
                    {
                        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
                        menuList.SelectMenuItem(hoveredItem);
                        break;
                    }

                    // Hovering item in connected hover list
                    if (menuList.ConnectedHoverLists != null)
                    {
                        foreach (MenuList connectedHoverList in menuList.ConnectedHoverLists)
                        {
                            MenuListItem connectedHoverItem = Utils.GetHoveredMenuItem(connectedHoverList);

                            if (connectedHoverItem != null)
                            {
                                SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

                                menuList.SetSelecting(false);
                                connectedHoverList.SetSelecting(true);
                                connectedHoverList.SelectMenuItem(connectedHoverItem, false);
                                break;
                            }
                        }
                    }
                }
            }

            // The ingame base menu and its summary team list hand selection to each other on
            // hover. The base menu's index is saved in LastSelectedIndex before focus leaves it.
            if (IngameMenuController.Instance.BaseMenu.MenuList.IsSelecting && !IngameMenuController.Instance.BaseMenu.MenuList.IsLocked)
            {
                MenuListItem teamListItem = Utils.GetHoveredMenuItem(IngameMenuController.Instance.Summary.MenuList);

                if (teamListItem != null)
                {
                    IngameMenuController.Instance.BaseMenu.MenuList.SetSelecting(false);
                    IngameMenuController.Instance.BaseMenu.LastSelectedIndex = IngameMenuController.Instance.BaseMenu.MenuList.CurrentIndex;

                    // team list hovered
                    IngameMenuController.Instance.Summary.MenuList.SetSelecting(true);
                    IngameMenuController.Instance.Summary.SetTeamMenuVisible(true);
                    IngameMenuController.Instance.Summary.MenuList.SelectMenuItem(teamListItem, false);
                    IngameMenuController.Instance.Summary.MenuList.SpecialBehaviorOnHorizontalBounds = true;
                }
            }
            else if (IngameMenuController.Instance.Summary.MenuList.IsSelecting && !IngameMenuController.Instance.Summary.MenuList.IsLocked && !IngameMenuController.Instance.BaseMenu.MenuList.IsLocked)
            {
                MenuListItem menuListItem = Utils.GetHoveredMenuItem(IngameMenuController.Instance.BaseMenu.MenuList);

                if (menuListItem != null)
                {
                    // Base menu hovered

                    IngameMenuController.Instance.Summary.HideMonsterTooltip();

                    IngameMenuController.Instance.Summary.MenuList.SetSelecting(false);
                    IngameMenuController.Instance.Summary.SetTeamMenuVisible(false);

                    IngameMenuController.Instance.BaseMenu.MenuList.SetSelecting(true);
                    IngameMenuController.Instance.BaseMenu.MenuList.SelectMenuItem(menuListItem, false);
                }
            }

            // Other panels get the movement with false. The release handling below calls the same
            // three methods with true.
            UIController.Instance.OptionsMenu.ProcessMouseInput();
            IngameMenuController.Instance.Skills.ProcessMouseInput(false);
            CombatController.Instance.TargetSelector.ProcessMouseInput(false);
            UIController.Instance.IngameMenu.Map.ProcessMouseInput(false);
        }

        if (GetLeftMouseButtonUp())
        {
            // On release, the hold timer and the repeat state reset.
            bIsContinuousMouseInput = false;
            continuousMouseDownTime = 0f;

            // The first selecting, unlocked list with a hovered item selects that item if needed
            // and activates it.
            foreach (MenuList menuList in MenuList.MenuStack)
            {
                if (menuList.IsSelecting && !menuList.IsLocked)
                {
                    MenuListItem menuListItem = Utils.GetHoveredMenuItem(menuList);

                    if (menuListItem != null)
                    {
                        // Consuming Confirm makes GetKeyDown(Confirm) and the mouse branch of
                        // GetContinueDown return false for the rest of this frame, so the click is
                        // not handled twice.
                        GetInputEntry(EInputType.Confirm).InputConsumed = true;

                        if (menuList.CurrentSelected != menuListItem)
                        {
                            menuList.SelectMenuItem(menuListItem, false);
                        }

                        menuList.ItemSelected(menuListItem);
                        break;
                    }
                }
            }

            IngameMenuController.Instance.Skills.ProcessMouseInput(true);
            CombatController.Instance.TargetSelector.ProcessMouseInput(true);
            UIController.Instance.IngameMenu.Map.ProcessMouseInput(true);
        }
        else if (GetLeftMouseButtonDown())
        {
            if (!Cursor.visible)
            {
                Cursor.visible = true;
            }
        }
        else if (GetLeftMouseButton())
        {
            // Hold time only accumulates on frames that are neither the press nor the release,
            // because those two branches are checked first.
            continuousMouseDownTime += Time.deltaTime;
        }
    }

    public bool GetContinueDown()
    {
        // A left-button release counts once per frame, guarded by the Confirm entry's consumed
        // flag.
        if (GetLeftMouseButtonUp() && !GetInputEntry(EInputType.Confirm).InputConsumed)
        {
            GetInputEntry(EInputType.Confirm).InputConsumed = true;
            return true;
        }

        // Otherwise a new Confirm, Cancel or Interact press counts. Evaluation stops at the first
        // press found, so only that entry is consumed.
        return (GetKeyDown(EInputType.Confirm) || GetKeyDown(EInputType.Cancel) || GetKeyDown(EInputType.Interact));
    }

    public bool GetKeyDown(EInputType type)
    {
        return GetInputEntry(type).GetKeyDown();
    }

    public bool GetKeyDownContinuous(EInputType type)
    {
        return GetInputEntry(type).GetKeyDownContinuous();
    }

    public bool GetKeyUp(EInputType type)
    {
        return GetInputEntry(type).GetKeyUp();
    }

    public bool GetKey(EInputType type)
    {
        return GetInputEntry(type).GetKey();
    }


    /// <summary>
    /// Left wins when both directions are held, so holding Left and Right returns -1.
    /// GetVerticalAxis likewise prefers Down.
    /// </summary>
    public int GetHorizontalAxis()
    {
        if (GetKey(EInputType.Left))
        {
            return -1;
        }
        else if (GetKey(EInputType.Right))
        {
            return 1;
        }
        return 0;
    }

    public int GetVerticalAxis()
    {
        if (GetKey(EInputType.Down))
        {
            return -1;
        }
        else if (GetKey(EInputType.Up))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Same precedence as GetHorizontalAxis, but with the entries' auto-repeat: a held direction
    /// reports again after more than 0.3 s, then every 0.05 s.
    /// </summary>
    public int GetHorizontalAxisContinuous()
    {
        if (GetKeyDownContinuous(EInputType.Left))
        {
            return -1;
        }
        else if (GetKeyDownContinuous(EInputType.Right))
        {
            return 1;
        }
        return 0;
    }

    public int GetVerticalAxisContinuous()
    {
        if (GetKeyDownContinuous(EInputType.Down))
        {
            return -1;
        }
        else if (GetKeyDownContinuous(EInputType.Up))
        {
            return 1;
        }
        return 0;
    }

    private List<InputEntry> entries;

    /// <summary>
    /// Linear search over the registered entries. A type not registered in Awake returns null, and
    /// the wrapper methods above would then throw.
    /// </summary>
    public InputEntry GetInputEntry(EInputType type)
    {
        foreach (InputEntry entry in entries)
        {
            if (entry.InputType == type)
            {
                return entry;
            }
        }

        return null;
    }

    public bool GetLeftMouseButtonDown()
    {
        return rewiredPlayer.GetButtonDown(kLeftMouseButtonAction);
    }

    public bool GetLeftMouseButtonUp()
    {
        return rewiredPlayer.GetButtonUp(kLeftMouseButtonAction);
    }

    public bool GetLeftMouseButton()
    {
        return rewiredPlayer.GetButton(kLeftMouseButtonAction);
    }

    public float GetMouseHorizontalAxis()
    {
        return rewiredPlayer.GetAxis(kMouseHorizontalAction);
    }

    public float GetMouseVerticalAxis()
    {
        return rewiredPlayer.GetAxis(kMouseVerticalAction);
    }

    /// <summary>
    /// A press reports at once. Holding for more than 0.3 s reports again and starts repeat mode,
    /// after which each poll past 0.05 s reports and resets the timer. For example, a hold of 0.32
    /// s reports and zeroes the timer, then reports again once another 0.05 s has built up. The
    /// timer advances in Update whether or not this is polled, and repeat mode ends only on
    /// release.
    /// </summary>
    public bool GetLeftMouseButtonDownContinuous()
    {
        if (GetLeftMouseButtonDown())
        {
            return true;
        }

        if (bIsContinuousMouseInput)
        {
            if (continuousMouseDownTime > 0.05f)
            {
                continuousMouseDownTime = 0f;

                return true;
            }
        }
        else
        {
            if (continuousMouseDownTime > 0.3f)
            {
                continuousMouseDownTime = 0f;
                bIsContinuousMouseInput = true;
                return true;
            }
        }

        return false;
    }

    public void ForceMouseSelectionUpdate()
    {
        // Makes the next Update run the hover logic even if the mouse does not move.
        bForceMouseSelectionUpdate = true;
    }
}
