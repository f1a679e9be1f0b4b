/*
 * Shows four corner arrows around a selected item and makes the item pulse in colour. SetTarget
 * ends the old item's tween, starts a pulse on the new one and places the arrows at once. The
 * StateMachine built in Awake then repositions the arrows every frame. During Intro they slide in,
 * during Moving they glide from the old target to the new one, and during Idle they bob sideways
 * using dTimeAcc. Init must create the arrows before SetTarget or SetEnabled index them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SelectionView : MonoBehaviour {

	/// <summary>
	/// Index 0 is unflipped, 1 is flipped in X, 2 in Y and 3 in both; the same index tests pick the
	/// arrow's side in GetArrowPosition.
	/// </summary>
	protected const int SELECTION_ARROW_COUNT = 4;
	/// <summary>
	/// Start colour of a living target's endless pulse, which swings to gray.
	/// </summary>
	public Color GlowingColor = new Color(0.75f, 0.75f, 0.75f, 1);
	
	/// <summary>
	/// Seconds: Moving and Intro last MovingTime and IntroTime, AnimDuration is both the pulse
	/// period and the arrow bob period, and ArrowAnimDistance scales the bob.
	/// </summary>
	protected const float MovingTime = 0.08f;
	protected const float IntroTime = 0.10f;
	protected const float AnimDuration = 0.5f;
	protected const float ArrowAnimDistance = 2f;
	public enum States
    {
        Intro,
        Idle,
        Moving
    }

    // selection arrows
	protected List<tk2dSprite> selectionArrows;
    protected bool useRecursiveColorTween = true;
    public bool UseRecursiveColorTween
    {
        get { return useRecursiveColorTween; }
        set { useRecursiveColorTween = value; }
    }
    // target item
	protected ISelectionViewSelectable target;
    /// <summary>
    /// When set, living targets pulse this object instead of their own; dead monsters and EndTween
    /// still use the target itself.
    /// </summary>
    public GameObject ColorTweenTarget { get; protected set; }
	protected GameObject targetGO;
    
	// animation
	protected ISelectionViewSelectable oldTarget;
    public StateMachine<States> State { get; set; }
	/// <summary>
	/// Grows each frame without bound; ResetAnim zeroes it so the bob restarts at its initial
	/// phase.
	/// </summary>
	protected float dTimeAcc;
    
    /// <summary>
    /// While locked, arrows stop bobbing and the target's pulse is ended.
    /// </summary>
    protected bool isLocked;

	#region MonoBehaviour

	void Awake()
	{
        // Intro and Moving fall through to Idle after their durations; Idle gets no duration or
        // follow-up here, so it lasts until another SetState.
        State = new StateMachine<States>();

        State.GetState(States.Intro).StateDefaultDuration = IntroTime;
        State.GetState(States.Intro).FollowUpState = States.Idle;
        State.GetState(States.Intro).UpdateFunction = StateIntro;

        State.GetState(States.Idle).UpdateFunction = StateIdle;

        State.GetState(States.Moving).StateDefaultDuration = MovingTime;
        State.GetState(States.Moving).FollowUpState = States.Idle;
        State.GetState(States.Moving).UpdateFunction = StateMoving;
    }

    #endregion

    #region public methods

    public void Init()
    {
        // selection arrows
		if (selectionArrows != null) 
			return;

		selectionArrows = new List<tk2dSprite>();
		for(int i = 0; i < SELECTION_ARROW_COUNT; i++)
		{
			var arrow = (GameObject)Instantiate(Prefabs.Instance.SelectionArrow);
			// worldPositionStays false keeps the prefab's local transform relative to this view.
			arrow.transform.SetParent(transform, false);
			arrow.transform.localScale = Vector3.one;
			selectionArrows.Add(arrow.GetComponent<tk2dSprite>());
			selectionArrows[i].gameObject.SetActive(false);
		}
		
		// flip sprites
		selectionArrows[1].FlipX = true;
		selectionArrows[2].FlipY = true;

		selectionArrows[3].FlipX = true;
		selectionArrows[3].FlipY = true;
	}

    void Update()
    {
        // The time advances before the state update, so this frame's bob phase already includes
        // this frame.
        dTimeAcc += Time.deltaTime;
        State.Update();
    }

	public void SetEnabled(bool enabled)
	{
        // Forgetting the target makes the next SetTarget see no previous target and replay the
        // Intro slide.
        if (!enabled)
        {
            // end old tween
            if (targetGO != null)
                EndTween(targetGO);
            targetGO = null;
            target = null;
        } else
        {
            isLocked = false;
        }

		// Individual arrows are null-checked, but the list itself must already exist from Init.
		for (var i = 0; i < SELECTION_ARROW_COUNT; ++i)
		{
			if (selectionArrows[i] != null)
				selectionArrows[i].gameObject.SetActive(enabled);
		}
	}

    public void SetLocked(bool isLocked)
    {
        // Before Init this returns without even recording the lock flag.
        if (selectionArrows == null)
            return;

        this.isLocked = isLocked;
        if (isLocked)
        {
            // Locking ends the pulse on the target object directly, without the proxy handling in
            // EndTween.
            if (targetGO != null)
                ColorTween.EndTween(targetGO, false);
        } else
        {
            StartTween();
        }
    }

    public void SetTarget(ISelectionViewSelectable target, bool animate)
    {
        // A first selection, or one after SetEnabled(false) or Clear, starts Intro. With animate,
        // Moving replaces it, and because oldTarget is then null StateMoving leaves the arrows
        // where this method placed them.
        if (this.target == null)
            State.SetState(States.Intro, 0);

        oldTarget = this.target;
        this.target = target;
        // The selectable must be a MonoBehaviour; its game object is what the tweens act on.
        targetGO = ((MonoBehaviour)target).gameObject;
        
        // Shows the arrows and clears any lock.
        SetEnabled(true);

        // end tween
        if (oldTarget != null)
            EndTween(((MonoBehaviour)oldTarget).gameObject);

        if (target != null) {

           
			StartTween();
			
			// Arrows are placed at once so they never show at stale positions before the next
			// state update.
			for (var i = 0; i < SELECTION_ARROW_COUNT; i++)
				selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);					

		}

        if (animate)
            State.SetState(States.Moving, 0);
    }
 
    #endregion

    #region protected methods

    protected void StartTween()
    {
        if (targetGO == null)
            return;

        // An AllSelectionProxy pulses every living monster it returns. Targets with a
        // SelectFamiliarButton get no pulse at all.
        if (targetGO.GetComponent<AllSelectionProxy>() != null)
        {
            foreach (var monster in targetGO.GetComponent<AllSelectionProxy>().GetTargets())
            {
                if (!monster.IsDead())
                    StartTweenOnMonster(monster.gameObject);
            }

        } else
        if (targetGO.GetComponent<SelectFamiliarButton>() == null)
            StartTweenOnMonster(targetGO);
    }

    protected void StartTweenOnMonster(GameObject go)
    {
        Monster monster = go.GetComponent<Monster>();
        // Dead monsters pulse their own alpha between 0.25 and 0.75 and ignore ColorTweenTarget.
        if (monster != null && monster.IsDead())
            ColorTween.StartTween(go, new Color(1, 1, 1, 0.25f), new Color(1, 1, 1, 0.75f), AnimDuration, ColorTween.Type.PulseEndless, 0, useRecursiveColorTween);
        else
            ColorTween.StartTween((ColorTweenTarget != null) ? ColorTweenTarget : go, GlowingColor, Color.gray, AnimDuration, ColorTween.Type.PulseEndless, 0, useRecursiveColorTween);
    }

    /// <summary>
    /// Mirrors StartTween, recursing for proxy targets, and makes a dead monster's sprite fully
    /// transparent once its pulse ends.
    /// </summary>
    protected void EndTween(GameObject target)
    {
        if (target == null)
            return;

        if (target.GetComponent<AllSelectionProxy>() != null)
        {
            // all items
            foreach (var monster in target.GetComponent<AllSelectionProxy>().GetTargets())
            {
                if (!monster.IsDead())
                    EndTween(monster.gameObject);
            }
        } else
        if (target.GetComponent<SelectFamiliarButton>() == null)
        {
            ColorTween.EndTween(target, true, useRecursiveColorTween);
            Monster monster = target.GetComponent<Monster>();
            if (monster != null && monster.IsDead())
                monster.Sprite.color = new Color(1, 1, 1, 0);
        }

    }

    public void ResetAnim()
    {
        dTimeAcc = 0;
    }

    protected Vector3 GetArrowPosition(ISelectionViewSelectable item, bool xFlipped, bool yFlipped)
    {
		
		// Flipped arrows sit on the positive side (+1), unflipped ones on the negative side (-1).
		var xFlipSign = xFlipped ? 1 : -1;
		var yFlipSign = yFlipped ? 1 : -1;
		Vector3 pos = item.GetTargetPosition();
		Vector3 customOffset = item.GetArrowOffset();

		if (item.GetBoundingSprite() is tk2dSlicedSprite)
		{
			pos.x = pos.x + ((((tk2dSlicedSprite)item.GetBoundingSprite()).dimensions.x/2)+customOffset.x) * xFlipSign;
			// The vertical offset is pulled in by 2 units. For example, a target at (100, 50) with
			// a 32×24 bounding size and zero offset puts arrow 3 at (116, 60) before the bob.
			pos.y = pos.y + ((((tk2dSlicedSprite)item.GetBoundingSprite()).dimensions.y/2) - 2 + customOffset.y) * yFlipSign;



		}else if (item.GetBoundingSprite() is tk2dTiledSprite)
		{
			pos.x = pos.x + ((((tk2dTiledSprite)item.GetBoundingSprite()).dimensions.x/2)+customOffset.x) * xFlipSign;
			pos.y = pos.y + ((((tk2dTiledSprite)item.GetBoundingSprite()).dimensions.y/2) - 2 + customOffset.y) * yFlipSign;

		}else
		{
			pos.x = pos.x + ((item.GetBoundingSprite().GetUntrimmedBounds().size.x/2)+customOffset.x) * xFlipSign;
			pos.y = pos.y + ((item.GetBoundingSprite().GetUntrimmedBounds().size.y/2) - 2 + customOffset.y) * yFlipSign;
		}
        // deltaX runs from -0.5 at phase 0 to +0.5 after 0.25 s. Scaled by 2, each arrow swings
        // one unit toward the centre and one unit away every 0.5 s.
        if (!isLocked && !State.IsState(States.Intro))
        {
            // oscillating X movement
            var deltaX = -0.5f * Mathf.Cos(dTimeAcc / AnimDuration * Mathf.PI * 2);
            pos.x += deltaX * xFlipSign * ArrowAnimDistance;
        }

        // round the values to get nice pixel positions
		pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        // move slightly in front of the selectable
        pos.z -= 0.2f;
        return pos;
    }

    private void StateIntro()
    {
        if (target == null) return;

        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
        {
            // arrows slide in from outside
            int directionX = ((i == 1 || i == 3) ? 1 : -1);
            // The offset is arrow 0's width times the direction, times twice the remaining
            // fraction of IntroTime. An 8-wide arrow starts 16 units further out on its own side
            // and reaches its place when Intro ends.
            float oldAnimDistance = (selectionArrows[0].GetBounds().size.x * directionX) * (1f - State.GetTimePassedInPercent()) * 2;
            selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3) + (Vector3.right * oldAnimDistance);
        }
    }

    private void StateIdle()
    {
        if (target == null) return;

        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
            selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);
    }

    protected void StateMoving()
    {
        // Without both targets the arrows stay where they were.
        if (target == null || oldTarget == null) 
			return;

        for(int i = 0; i < SELECTION_ARROW_COUNT; i++)
		{
			Vector3 posi = GetArrowPosition(oldTarget, i == 1 || i == 3, i == 2 || i == 3);
			Vector3 posj = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);
			// Blends by the elapsed fraction of MovingTime.
			selectionArrows[i].transform.position = Vector3.Lerp( posi, posj, State.GetTimePassedInPercent() );
		}
    }

    /// <summary>
    /// Forgets both targets without ending tweens or hiding arrows, so the next SetTarget plays
    /// Intro.
    /// </summary>
    public void Clear()
    {
        oldTarget = null;
        target = null;
    }

    #endregion
}
