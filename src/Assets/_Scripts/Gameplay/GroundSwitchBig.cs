/*
 * Drives a sinking floor switch that only a big summoned obstacle holds down, while the player
 * alone dips it by one unit. Each Update looks for a pressing obstacle in a 16-wide box and for
 * the player in a 40-wide box. While pressed, the switch slides down, carrying the obstacle with
 * it, and sets the progress bool true only on reaching PressedOffset. When released it rises again
 * and lifts a standing player along. SetIsPressed clears the bool on release unless IsOneWay is
 * set.
 */
using UnityEngine;

public class GroundSwitchBig : Interactable
{
    public string BoolSwitchName;
    public AudioClip SwitchSFX;
    public AudioClip PlayerContactSFX;
    public LayerMask LayerMask;
    public float PressedOffset = 4;
    public float PressSpeed = 4;
    public bool IsOneWay;
    bool isPressed;
    bool contactWithPlayer;
    /// <summary>
    /// Distance the switch currently sits below originalPos. The movement code keeps it between 0
    /// and PressedOffset.
    /// </summary>
    float currentOffset;
    Vector3 originalPos;

    protected override void Start()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        base.Start();
        SetIsPressed(false,false);
        // originalPos is taken here, and every move rebuilds the position from it plus
        // -currentOffset, so small per-frame steps never pile up drift.
        originalPos = transform.position;
    }

    protected override void Update()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        base.Update();

        SummonedObstacle obstacle = GetPressingOstacle();
        bool hasPressingObstacle = obstacle != null;
        bool playerOnSwitch = IsPlayerOnSwitch();

        if (isPressed != hasPressingObstacle)
        {
            SetIsPressed(hasPressingObstacle);
        }

        if (isPressed)
        {
            if (currentOffset < PressedOffset)
            {
                // The step is clamped so it never passes the target. With PressSpeed 4 and
                // deltaTime 0.02 a step is 0.08; at currentOffset 3.95 and PressedOffset 4 it is
                // cut to 0.05, which lets the exact equality check below succeed.
                float move = Mathf.Clamp(Time.deltaTime * PressSpeed, 0, PressedOffset - currentOffset);

                currentOffset += move;
                transform.position = originalPos + new Vector3(0, -currentOffset, 0);
                // The obstacle is moved by the same step so it rides down with the switch instead
                // of floating above it.
                obstacle.transform.position = obstacle.transform.position + new Vector3(0, -move, 0);

                if (currentOffset == PressedOffset)
                {
                    ProgressManager.Instance.SetBool(BoolSwitchName, true);
                }
            }
        }
        else
        {
            // && binds tighter than ||, so the switch rises whenever currentOffset > 1, or
            // whenever it is above 0 and the player is not on it. With the player present it stops
            // at 1: from offset 4 the clamp limit is 4 - 1 = 3.
            if (currentOffset > 0 && playerOnSwitch == false || 
                currentOffset > 1)
            {
                float aMove = Mathf.Clamp(Time.deltaTime * PressSpeed, 0, playerOnSwitch ? currentOffset - 1 : currentOffset);

                currentOffset -= aMove;
                transform.position = originalPos + new Vector3(0, -currentOffset, 0);

                if (playerOnSwitch)
                {
                    // The player's physics position is raised by the same amount the switch rose,
                    // so the player stays on top of the rising plate.
                    PlayerController.Instance.Physics.PhysObject.RealPosition = PlayerController.Instance.Physics.PhysObject.RealPosition + new Vector3(0, aMove, 0);
                }


            }
            else
            {
                if (playerOnSwitch)
                {
                    // With the player standing on it, the switch sinks until it is exactly 1 unit
                    // down (the clamp limit is 1 - currentOffset).
                    float move = Mathf.Clamp(Time.deltaTime * PressSpeed, 0, 1 - currentOffset);

                    currentOffset += move;
                    transform.position = originalPos + new Vector3(0, -currentOffset, 0);

                    // contactWithPlayer makes the contact sound play once per stay. It is reset
                    // below as soon as the player leaves the wide box.
                    if (contactWithPlayer == false)
                    {
                        contactWithPlayer = true;
                        SFXController.Instance.PlaySFX(PlayerContactSFX, 1, 1);
                    }
                }
            }
        }

        if (contactWithPlayer && !playerOnSwitch)
        {
            contactWithPlayer = false;
        }
    }

    SummonedObstacle GetPressingOstacle()
    {
        Collider2D[] list = Physics2D.OverlapBoxAll(transform.position + new Vector3(0, 4, 0), new Vector3(16, 8, 0), 0, LayerMask);

        for (int index = 0; index < list.Length; index++)
        {
            SummonedObstacle obstacle = list[index].gameObject.GetComponent<SummonedObstacle>();
            if (obstacle != null && obstacle.IsBigObstacle)
            {
                return obstacle;
            }
        }

        return null;
    }

    bool IsPlayerOnSwitch()
    {
        // This box is 40 wide, much wider than the 16-wide obstacle probe, so the player counts as
        // on the switch from farther to each side.
        Collider2D[] list = Physics2D.OverlapBoxAll(transform.position + new Vector3(0, 4, 0), new Vector3(40, 8, 0), 0, LayerMask);

        for (int index = 0; index < list.Length; index++)
        {
            PlayerController pc = list[index].gameObject.GetComponent<PlayerController>();
            if (pc != null)
            {
                return true;
            }
        }

        return false;
    }

    void SetIsPressed(bool isCurrentlyPressed, bool playSFX = true)
    {
        isPressed = isCurrentlyPressed;
        if (isCurrentlyPressed == false && IsOneWay == false)
        {
            ProgressManager.Instance.SetBool(BoolSwitchName, false);
        }

        if (playSFX)
        {
            SFXController.Instance.PlaySFX(SwitchSFX, 1, 1);
        }
    }
}
