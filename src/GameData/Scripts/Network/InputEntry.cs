/*
 * Tracks one input action for player 0, read either as a button or as one signed half of an axis,
 * depending on AxisTreshhold. Update, run once per frame by the owner, clears the consumed flag
 * and times how long the input has been held. GetKeyDown reports a fresh press at most once per
 * frame by consuming it, and GetKeyDownContinuous builds hold-to-repeat on top of that.
 */
using UnityEngine;
using Rewired;

public class InputEntry
{
    public EInputType InputType
    {
        get;
        set;
    }

    public string ActionName
    {
        get;
        set;
    }

    public bool InputConsumeable
    {
        get;
        set;
    }

    /// <summary>
    /// Set by a reported press and cleared in Update, so later GetKeyDown calls in the same frame
    /// return false.
    /// </summary>
    public bool InputConsumed
    {
        get;
        set;
    }

    /// <summary>
    /// A negative value means the axis must fall to or below it, and a positive value means the
    /// axis must reach it. Zero means the action is read as a button.
    /// </summary>
    public float AxisTreshhold
    {
        get;
        set;
    }

    protected float continuousDownTime = 0f;
    protected bool isContinuousInput = false;

    public InputEntry(EInputType inputType, string actionName, float axisTreshhold)
    {
        InputType = inputType;
        ActionName = actionName;
        AxisTreshhold = axisTreshhold;
    }

    public void Update()
    {
        InputConsumed = false;

        // Held time resets as soon as the input is released, which also ends repeat mode.
        if (GetKey())
        {
            continuousDownTime += Time.deltaTime;
        }
        else
        {
            continuousDownTime = 0f;
            isContinuousInput = false;
        }
    }

    public bool GetKeyDownContinuous()
    {
        // A fresh press reports first, and reporting it also consumes it for this frame.
        if (GetKeyDown())
        {
            return true;
        }

        // Before the first repeat, the key must be held for more than 0.3 s. After that, each
        // repeat needs more than 0.05 s since the previous one.
        if (isContinuousInput)
        {
            if (continuousDownTime > 0.05f)
            {
                continuousDownTime = 0f;

                return true;
            }
        }
        else
        {
            if (continuousDownTime > 0.3f)
            {
                continuousDownTime = 0f;
                isContinuousInput = true;
                return true;
            }
        }

        return false;
    }

    public bool GetKeyDown()
    {
        if (InputConsumed)
        {
            return false;
        }

        if (AxisTreshhold < 0f)
        {
            // This is an edge trigger that fires only on the frame the axis crosses the threshold.
            // With a threshold of -0.3, a previous value of -0.1 and a current -0.5 fires, while
            // -0.4 followed by -0.6 does not.
            if (ReInput.players.GetPlayer(0).GetAxis(ActionName) <= AxisTreshhold
                && ReInput.players.GetPlayer(0).GetAxisPrev(ActionName) > AxisTreshhold)
            {
                InputConsumed = true;

                Cursor.visible = false;

                return true;
            }
        }
        else if (AxisTreshhold > 0f)
        {
            if (ReInput.players.GetPlayer(0).GetAxis(ActionName) >= AxisTreshhold
                && ReInput.players.GetPlayer(0).GetAxisPrev(ActionName) < AxisTreshhold)
            {
                InputConsumed = true;

                Cursor.visible = false;

                return true;
            }
        }
        else
        {
            if (ReInput.players.GetPlayer(0).GetButtonDown(ActionName))
            {
                // In button mode, only these four types hide the cursor on a press.
                if (InputType == EInputType.Down || InputType == EInputType.Up
                    || InputType == EInputType.Right || InputType == EInputType.Confirm)
                {
                    Cursor.visible = false;
                }

                InputConsumed = true;

                return true;
            }
        }

        // Cancel and Menu also count a release of mouse button 1 (the right button), which is
        // consumed the same way.
        if (InputType == EInputType.Cancel || InputType == EInputType.Menu)
        {
            if (Input.GetMouseButtonUp(1))
            {
                InputConsumed = true;

                return true;
            }
        }

        return false;
    }

    public bool GetKeyUp()
    {
        return ReInput.players.GetPlayer(0).GetButtonUp(ActionName);
    }

    public bool GetKey()
    {
        // This is a level check with strict comparisons, unlike GetKeyDown's inclusive ones, so an
        // axis exactly at the threshold is not held.
        if (AxisTreshhold < 0f)
        {
            if (ReInput.players.GetPlayer(0).GetAxis(ActionName) < AxisTreshhold)
            {
                Cursor.visible = false;

                return true;
            }
        }
        else if (AxisTreshhold > 0f)
        {
            if (ReInput.players.GetPlayer(0).GetAxis(ActionName) > AxisTreshhold)
            {
                Cursor.visible = false;

                return true;
            }
        }
        else
        {
            if (ReInput.players.GetPlayer(0).GetButton(ActionName))
            {
                Cursor.visible = false;

                return true;
            }
        }

        return false;
    }

    public KeyCode GetDisplayKeycode()
    {
        return KeyCode.Space;
    }
}
