/*
 * Shows the on-screen prompt for one input action, as either a gamepad button sprite or a keyboard
 * key cap with the key's name. UpdateKey picks player 0's last active controller, or the keyboard
 * when forced, when there is no controller, or when the controller is a mouse. It asks Rewired
 * which element is bound to the action. A gamepad binding is then resolved to a glyph sprite
 * through a controller template and one of the template-name-to-sprite tables. A keyboard binding
 * writes the key name and sizes the sliced key sprite to fit it. Update pulses the visible parts
 * between two tints every half second, using the label color captured in Awake.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;

public class ButtonView : MonoBehaviour
{
    public EInputType InputType = EInputType.Interact;
    public tk2dSprite Button;
    public tk2dSlicedSprite Key;
    public tk2dTextMesh KeyName;
    public bool ForceKeyboardVisuals = false;

    protected Color KeyNameOriginalColor;
    /// <summary>
    /// Seconds accumulated since this component began updating. Only its value capped at 0.5
    /// affects the blink phase.
    /// </summary>
    protected float dTimeAcc = 0f;

    /// <summary>
    /// Shared by every instance as the output buffer for template lookups. Its contents are only
    /// valid until the next lookup by any instance.
    /// </summary>
    private static List<ControllerTemplateElementTarget> s_outElementTargetsList = new List<ControllerTemplateElementTarget>();

    private static readonly System.Guid s_XboxControllerGUID = new System.Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
    private static readonly System.Guid s_DualShock4ControllerGUID = new System.Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");
    private static readonly System.Guid s_DualShock3ControllerGUID = new System.Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed");
    private static readonly System.Guid s_DualShock2ControllerGUID = new System.Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");
    private static readonly System.Guid s_SwitchProControllerGUID = new System.Guid("7bf3154b-9db8-4d52-950f-cd0eed8a5819");

    /// <summary>
    /// Keys are descriptive names of controller template elements, and values are sprite names in
    /// the button atlas. The three tables share the same ten keys.
    /// </summary>
    private static readonly Dictionary<string, string> templateNameToSpriteMap_Xbox = new Dictionary<string, string>()
    {
        { "Action Bottom Row 1", "ButtonA" },
        { "Action Bottom Row 2", "ButtonB" },
        { "Action Top Row 1", "ButtonX" },
        { "Action Top Row 2", "ButtonY" },
        { "Left Shoulder 1", "ButtonLB" },
        { "Left Shoulder 2", "ButtonLT" },
        { "Right Shoulder 1", "ButtonRB" },
        { "Right Shoulder 2", "ButtonRT" },
        { "Center 1", "ButtonBack" },
        { "Center 2", "ButtonStart" },
    };

    private static readonly Dictionary<string, string> templateNameToSpriteMap_PlayStation = new Dictionary<string, string>()
    {
        { "Action Bottom Row 1", "ButtonCross" },
        { "Action Bottom Row 2", "ButtonCircle" },
        { "Action Top Row 1", "ButtonSquare" },
        { "Action Top Row 2", "ButtonTriangle" },
        { "Left Shoulder 1", "ButtonL1" },
        { "Left Shoulder 2", "ButtonL2" },
        { "Right Shoulder 1", "ButtonR1" },
        { "Right Shoulder 2", "ButtonR2" },
        { "Center 1", "ButtonShare" },
        { "Center 2", "ButtonOptions" },
    };

    private static readonly Dictionary<string, string> templateNameToSpriteMap_Switch = new Dictionary<string, string>()
    {
        { "Action Bottom Row 1", "ButtonBSwitch" },
        { "Action Bottom Row 2", "ButtonASwitch" },
        { "Action Top Row 1", "ButtonYSwitch" },
        { "Action Top Row 2", "ButtonXSwitch" },
        { "Left Shoulder 1", "ButtonL" },
        { "Left Shoulder 2", "ButtonR" },
        { "Right Shoulder 1", "ButtonZL" },
        { "Right Shoulder 2", "ButtonZR" },
        { "Center 1", "ButtonMinus" },
        { "Center 2", "ButtonPlus" },
    };

    void OnEnable()
    {
        // GameController is tested first because InputController.Instance reads through
        // GameController.Instance and would dereference null otherwise.
        if (GameController.Instance != null && InputController.Instance != null)
        {
            UpdateKey();
        }
    }

    public Vector2 GetSize()
    {
        // The key cap is active only in keyboard mode, so its dimensions are the prompt's current
        // size. Otherwise the button sprite's untrimmed bounds are used, and the conversion to
        // Vector2 drops z.
        if (Key.gameObject.activeSelf)
        {
            return Key.dimensions;
        }

        return Button.GetUntrimmedBounds().size;
    }

    public void SetKeyType(EInputType inputType)
    {
        InputType = inputType;
        UpdateKey();
    }

    public void UpdateKey()
    {
        Controller controller = null;

        if (ForceKeyboardVisuals)
        {
            controller = ReInput.players.GetPlayer(0).controllers.GetController(ControllerType.Keyboard, 0);
        }
        else
        {
            controller = ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
        }

        // A mouse has no glyph here, so a missing controller and a mouse both fall back to the
        // player's keyboard.
        if (controller == null || controller.type == ControllerType.Mouse)
        {
            controller = ReInput.players.GetPlayer(0).controllers.Keyboard;
        }

        // Get the action mapping for the specified game action.
        ActionElementMap map = ReInput.players.GetPlayer(0).controllers.maps.GetFirstElementMapWithAction(controller, InputController.GetActionMapping(InputType), true);

        if (map != null)
        {
            if (controller != null && controller.type == ControllerType.Joystick)
            {
                SetGamepadMode(true);

                string spriteName = GetControllerGlyphSpriteID(controller, map);

                if (spriteName != null)
                {
                    Button.SetSprite(spriteName);
                }
                else
                {
                    // Any break in the glyph chain yields null and shows the neutral button
                    // instead. A break here means no table, no template match, or a name missing
                    // from the table.
                    Button.SetSprite("ButtonNeutral");
                }
            }
            else
            {
                SetGamepadMode(false);

                string mapElementDisplayName = map.elementIdentifierName;

                // Names longer than five characters are cut to three plus a dot, so "Backspace"
                // becomes "Bac.". A five-letter name such as "Shift" stays whole.
                if (mapElementDisplayName.Length > 5)
                {
                    mapElementDisplayName = mapElementDisplayName.Substring(0, 3) + ".";
                }

                KeyName.text = mapElementDisplayName;

                int width = (int)KeyName.GetEstimatedMeshBoundsForString(mapElementDisplayName).size.x;

                // The measured text width is forced odd and then padded by 8. A width of 14
                // becomes 13 and gives a key 21 wide, while 15 stays 15 and gives 23.
                if (width % 2 == 0)
                {
                    width--;
                }

                Key.dimensions = new Vector2((float)(width + 8), Key.dimensions.y);
            }
        }
        else
        {
            // With no binding for the action, the key cap shows a blank label at the minimum width
            // of 12.
            SetGamepadMode(false);
            KeyName.text = " ";
            Key.dimensions = new Vector2(12f, Key.dimensions.y);
        }
    }
    /// <summary>
    /// Only one representation is visible at a time: the button sprite in gamepad mode, or the key
    /// cap and its label otherwise.
    /// </summary>
    private void SetGamepadMode(bool isGamepadMode)
    {
        Button.gameObject.SetActive(isGamepadMode);
        Key.gameObject.SetActive(!isGamepadMode);
        KeyName.gameObject.SetActive(!isGamepadMode);
    }

    void Update()
    {
        dTimeAcc += Time.deltaTime;

        // Doubling the time and taking the integer part's parity flips the branch every 0.5 s. For
        // example, timeSinceLevelLoad 3.2 with dTimeAcc past 0.5 gives (3.2 - 0.5) * 2 = 5.4. That
        // truncates to 5, which is odd, so the gray branch runs.
        if ((int)((Time.timeSinceLevelLoad - Mathf.Min(dTimeAcc, 0.5f) /* Makes sure it's not glued to its start value for the first 0.5 seconds. */) * 2f) % 2 == 0)
        {
            // In the dim phase, sprites go to 0.4 gray and the label to three quarters of its
            // original color.
            Button.color = new Color(0.4f, 0.4f, 0.4f);
            Key.color = new Color(0.4f, 0.4f, 0.4f);
            KeyName.color = new Color(KeyNameOriginalColor.r * 0.75f, KeyNameOriginalColor.g * 0.75f, KeyNameOriginalColor.b * 0.75f);
        }
        else
        {
            Button.color = GameDefines.Gray;
            Key.color = GameDefines.Gray;
            KeyName.color = KeyNameOriginalColor;
        }
    }

	void Awake()
	{
		KeyNameOriginalColor = KeyName.color;
	}

    private string GetControllerGlyphSpriteID(Controller controller, ActionElementMap map)
    {
        if (controller.type != ControllerType.Joystick)
        {
            return null;
        }

        // The table comes from the player's glyph preference. The template element name found for
        // the binding is then looked up in that table.
        Dictionary<string, string> spriteIDMap = GetSpriteIDMap(controller);

        if (spriteIDMap == null)
        {
            return null;
        }

        string templateName = GetTemplateNameForActionElement(controller, map);

        if (templateName == null)
        {
            return null;
        }

        string spriteID = null;

        if (spriteIDMap.TryGetValue(templateName, out spriteID))
        {
            return spriteID;
        }

        return null;
    }

    private Dictionary<string, string> GetSpriteIDMap(Controller controller)
    {
        // Automatic picks a table from the controller's hardware GUID, and PlayStation and Xbox
        // force their own tables. Any other preference logs a warning and returns null, which
        // leads to the neutral button.
        switch (OptionsManager.Instance.GetControllerGlyphPreference())
        {
            case EControllerGlyphPreference.Automatic:
                return GetSpriteIDMapForGUID(controller.hardwareTypeGuid);
            case EControllerGlyphPreference.PlayStation:
                return templateNameToSpriteMap_PlayStation;
            case EControllerGlyphPreference.Xbox:
                return templateNameToSpriteMap_Xbox;
            default:
                Debug.LogWarning("Unrecognised controller glyph preference: " + OptionsManager.Instance.GetControllerGlyphPreference());
                return null;
        }
    }

    private string GetTemplateNameForActionElement(Controller controller, ActionElementMap actionElementMap)
    {
        if (controller.templateCount == 0)
        {
            return null;
        }

        // Templates are tried in order. The first one that maps the bound element returns the
        // descriptive name of its first target, a name in the same form as the table keys.
        for (int i = 0, count = controller.templateCount; i != count; i++)
        {
            controller.Templates[i].GetElementTargets(actionElementMap, s_outElementTargetsList);

            if (s_outElementTargetsList.Count != 0)
            {
                return s_outElementTargetsList[0].element.descriptiveName;
            }
        }

        return null;
    }

    private Dictionary<string, string> GetSpriteIDMapForGUID(System.Guid controllerGUID)
    {
        // The three GUIDs tested here select the PlayStation table. Every other GUID, including
        // unrecognized hardware, ends with the Xbox table.
        if (controllerGUID == s_DualShock4ControllerGUID || controllerGUID == s_DualShock3ControllerGUID || controllerGUID == s_DualShock2ControllerGUID)
        {
            return templateNameToSpriteMap_PlayStation;
        }

        if (controllerGUID == s_SwitchProControllerGUID)
        {
            return templateNameToSpriteMap_Xbox;
        }

        return templateNameToSpriteMap_Xbox;
    }
}
