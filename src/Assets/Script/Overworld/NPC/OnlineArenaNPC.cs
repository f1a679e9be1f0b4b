/*
 * Runs an arena NPC: interacting with it opens the online arena view, and the NPC can show or hide
 * an opponent figure with a name and a rating. Start hides the opponent pieces. SetOpponentVisible
 * turns them on, fades the figure and name in, fills in the name and rating, and applies the
 * character visuals. HideOpponent fades them out again, guarded by opponentVisible. Interact sets
 * the combat encounter before it opens the arena view, passing this NPC to it.
 */
using UnityEngine;

public class OnlineArenaNPC : Interactable
{
    public MonsterEncounter Encounter;
    public NPC Opponent;
    public tk2dTextMesh OpponentName;
    public RatingView OpponentRating;
    /// <summary>
    /// True between a SetOpponentVisible call and the next HideOpponent call. This stops
    /// HideOpponent from fading pieces that were never shown.
    /// </summary>
    protected bool opponentVisible = false;

    protected override void Start() 
    {
        base.Start();
        
        Opponent.gameObject.SetActive(false);
        OpponentName.gameObject.SetActive(false);
        OpponentRating.gameObject.SetActive(false);
    }

	public void SetOpponentVisible(ECharacterVisuals visuals, int rating, string name)
	{
        Opponent.gameObject.SetActive(true);
        OpponentName.gameObject.SetActive(true);
        OpponentRating.gameObject.SetActive(true);

        // The figure fades from transparent to white over one second. The queued tween then dims
        // it to gray over a second second.
        ColorTween.StartTween( Opponent.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 1.0f, ColorTween.Type.Linear, 0.0f );
        ColorTween.QueueTween( Opponent.gameObject, GameDefines.White, GameDefines.Gray, 1.0f, ColorTween.Type.Linear, 0.0f );

        // The name ends at gray, which is the colour HideOpponent's fade-out starts from.
        ColorTween.StartTween( OpponentName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 1.0f, ColorTween.Type.Linear, 0.0f );
        opponentVisible = true;
        OpponentName.text = Utils.FilterString(name);
        OpponentRating.ShowRating(rating, false);

        Utils.SetCharacterVisuals(Opponent.GetComponent<tk2dSpriteAnimator>(), visuals);
        Opponent.GetComponent<tk2dSpriteAnimator>().Play("combatIdle");
	}

    public void HideOpponent()
    {
        if (opponentVisible)
        {
            ColorTween.StartTween(Opponent.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear, 0.0f);
            ColorTween.StartTween(OpponentName.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear, 0.0f);
            // The rating is switched off at once, while the figure and name fade to zero alpha
            // over one second but stay active.
            OpponentRating.gameObject.SetActive(false);
            opponentVisible = false;
        }
    }

	public override bool ConsumesInteraction() 
	{
        return true;
	}

	public override void Interact() 
	{
        // The encounter is set on the combat controller first, then the arena view opens with this
        // NPC as its argument.
        CombatController.Instance.CurrentEncounter = Encounter;
        UIController.Instance.OnlineArena.Open(this);
	}

}
