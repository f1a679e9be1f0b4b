/*
 * Mirrors whether something rests on a floor switch into a named progress bool and the switch's
 * sprite animation. Update probes a box above the switch every frame. Only when the result differs
 * from IsPressed does it call SetIsPressed, which writes the bool, plays the switch sound and
 * picks the "pushed" or "idle" clip. Start runs the same probe once without sound, so the stored
 * bool matches the scene on load. Both methods do nothing while no GameController instance exists.
 */
using UnityEngine;

public class GroundSwitch : Interactable
{
    public string BoolSwitchName;
    public AudioClip SwitchSFX;
    public LayerMask LayerMask;
    tk2dSpriteAnimator animator;
    bool IsPressed;

	protected override void Start()
	{
        if (GameController.Instance == null)
        {
            return;
        }

        base.Start();
        animator = GetComponent<tk2dSpriteAnimator>();
        SetIsPressed(CheckHasAnyPressingPhysicalObjects(), false);
	}

    protected override void Update()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        base.Update();
        bool isCurrentlyPressed = CheckHasAnyPressingPhysicalObjects();
        if (IsPressed != isCurrentlyPressed)
        {
            SetIsPressed(isCurrentlyPressed);
        }
    }

    bool CheckHasAnyPressingPhysicalObjects()
    {
        // The box is centred 4 units above the pivot and is 14 by 8, so it covers x from -7 to +7
        // and y from 0 to 8. The debug line below traces its middle.
        Collider2D[] list = Physics2D.OverlapBoxAll(transform.position + new Vector3(0, 4, 0), new Vector3(14, 8, 0), 0, LayerMask);

        Debug.DrawLine(transform.position + new Vector3(-7, 4, 0), transform.position + new Vector3(7, 4, 0), Color.cyan, 5);

        for (int index = 0; index < list.Length; index++)
        {
            Monster monster = list[index].gameObject.GetComponent<Monster>();
            // A monster counts only if it belongs to the player and its FlyingOffset is exactly 0.
            // Enemy monsters and flying ones do not press the switch.
            if (monster != null && monster.FlyingOffset == 0 && monster.BelongsToPlayer)
            {
                return true;
            }

            if (list[index].gameObject.GetComponent<PlayerController>() != null)
            {
                return true;
            }

            if (list[index].gameObject.GetComponent<SummonedObstacle>() != null)
            {
                return true;
            }

            if (list[index].gameObject.GetComponent<MoveableObstacle>() != null)
            {
                return true;
            }
        }

        return false;
    }

    void SetIsPressed(bool isCurrentlyPressed, bool playSFX = true)
    {
        IsPressed = isCurrentlyPressed;

        ProgressManager.Instance.SetBool(BoolSwitchName, IsPressed);

        if (playSFX)
        {
            SFXController.Instance.PlaySFX(SwitchSFX, 1, 1);
        }


        if (IsPressed)
        {
            animator.Play("pushed");
        }
        else
        {
            animator.Play("idle");
        }

        // switch animation 'pushed', 'idle'
    }
}
