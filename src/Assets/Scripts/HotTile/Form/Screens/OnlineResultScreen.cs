/*
 * Shows the result of an online keeper battle, animates the rating change, then leads the player
 * through reward popups before closing. Open sets the result text, reads the start and target
 * ratings and calls UpdateRating on the multiplayer controller. Update then counts down
 * RatingUpdateTime. At 1200 or more it animates the number, and below 1200 it starts the star
 * view. It also handles continue presses. Rewards follow a callback chain: ConfirmLeagueAdvance,
 * GrantNormalReward, GiveBackConsumables, Close. commonRewardsTemp and rareRewardsTemp are shared
 * buffers filled before each ShowRewards call.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineResultScreen : MonoBehaviour
{
    public tk2dTextMesh ResultText;
    public tk2dTextMesh RatingChange;
    public tk2dTextMesh Rating;
    public UIOpeningAnim OpeningAnim;
    public List<GameObject> CommonRewards;
    public List<GameObject> RareRewards;
    public AudioClip SFXRatingChange;
    public GameObject SkillPotion;
    public tk2dTextMesh DivisionText;
    public RatingView RatingView;

    public List<GameObject> SilverRewards;
    public List<GameObject> GoldRewards;
    public List<GameObject> DiamondRewards;
    public List<GameObject> MasterRewards;

    public bool IsOpen { get; protected set; }
    /// <summary>
    /// Seconds left in the rating animation. Open sets it to 3, Update subtracts deltaTime each
    /// frame, and a continue press sets it to 0.
    /// </summary>
    private float RatingUpdateTime;
    private int StartRating;
    private int TargetRating;
    protected bool startedStarAnimation;
    protected bool grantedReward;

    protected List<InventoryItem> commonRewardsTemp = new List<InventoryItem>();
    protected List<InventoryItem> rareRewardsTemp = new List<InventoryItem>();

    public void Start()
    {
        // Keeps the screen hidden until Open activates it.
        gameObject.SetActive(false);
    }

    public void Open()
    {
        IsOpen = true;
        grantedReward = false;
        startedStarAnimation = false;
        UIController.Instance.ShadeLayer.Show(gameObject);
        RatingUpdateTime = 3f;
        gameObject.SetActive(true);
        if (CombatController.Instance.WonCombat)
        {
            ResultText.text = Utils.LOCA("Won Keeper Battle!");
        }
        else
        {
            ResultText.text = Utils.LOCA("Lost Keeper Battle");
        }

        // Read before UpdateRating is called at the end of Open, so the animation has a fixed
        // start value.
        StartRating = MultiplayerController.Instance.Rating;
        if (MultiplayerController.Instance.Rating >= 1200)
        {
            RatingChange.gameObject.SetActive(true);
            Rating.gameObject.SetActive(true);
            RatingView.StarsContainer.SetActive(false);
            int change = Utils.GetEloRatingChange(StartRating, MultiplayerController.Instance.OpponentRating, CombatController.Instance.WonCombat);
            // Ratings never drop below 1200. The change is then recomputed so the displayed delta
            // matches. For example, a start of 1210 with a change of -25 gives 1185, which is
            // clamped to 1200 and shown as (-10).
            TargetRating = Mathf.Max(1200, StartRating + change);
            change = TargetRating - StartRating;
            // Only positive values get an explicit plus sign. Negative numbers carry their own
            // minus sign, and zero shows as (0).
            RatingChange.text = "(" + GameDefines.FormatTextAsInfo((change > 0 ? "+" : "") + change, true) + ")";
        }
        else
        {
            RatingChange.gameObject.SetActive(false);
            Rating.gameObject.SetActive(false);
            RatingView.StarsContainer.SetActive(true);
            RatingView.ShowRating(MultiplayerController.Instance.Rating);
        }

        MultiplayerController.Instance.UpdateRating(CombatController.Instance.WonCombat);
        OpeningAnim.Open(true);
    }

    public void Close()
    {
        OpeningAnim.Close();
        UIController.Instance.ShadeLayer.Hide(gameObject);
        // Waits 0.1 seconds, presumably for the closing animation, before ClosingCompleted
        // deactivates the screen and notifies combat.
        Timer.StartTimer(gameObject, 0.1f, ClosingCompleted);
    }

    private void Update()
    {
        if (IsOpen)
        {
            RatingUpdateTime -= Time.deltaTime;

            float SFXTiming = 1f;
            // PlaySFX is called on every frame while the remaining time is between 0 and 1 second.
            if (RatingUpdateTime > 0f && RatingUpdateTime < SFXTiming)
            {
                SFXController.Instance.PlaySFX(SFXRatingChange);
            }

            if (RatingView.StarsContainer.activeSelf)
            {
                if (RatingUpdateTime < 1f)
                {
                    // The flag makes the sub-1200 target computation and star animation run only
                    // once per opening.
                    if (!startedStarAnimation)
                    {
                        TargetRating = Utils.GetUpdatedRatingSub1200(MultiplayerController.Instance.Rating, CombatController.Instance.WonCombat);
                        if (TargetRating != MultiplayerController.Instance.Rating)
                        {
                            RatingView.ShowRating(TargetRating, true);
                        }
                        startedStarAnimation = true;
                    }
                }
            }
            else
            {
                // Lerps from target to start by the remaining time, clamped to 0..1. The value
                // stays at StartRating until one second remains, then counts toward the target.
                // For example, from 1300 to 1320 it shows 1310 with 0.5 seconds left. The int cast
                // truncates.
                int rating = (int)Mathf.Lerp(TargetRating, StartRating, Mathf.Clamp01(RatingUpdateTime));
                Rating.text = rating.ToString();
            }

            if (GameController.Instance.GameState.IsInputAllowed(GameStateManager.GameStates.Combat) && InputController.Instance.GetContinueDown())
            {
                // A press during the countdown only skips to the final value. The next press
                // grants rewards, and grantedReward blocks any repeat.
                if (RatingUpdateTime > 0f)
                {
                    RatingUpdateTime = 0f;
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                }
                else if (!grantedReward)
                {
                    grantedReward = true;
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);

                    // A battle forfeited before turn 2 closes immediately, with no rewards and no
                    // consumables returned.
                    if (CombatController.Instance.ForfeitedBattle && CombatController.Instance.TurnCount < 2)
                    {
                        Close();
                        return;
                    }

                    // The advance popup appears only when the target falls in a higher division
                    // than the controller's current rating.
                    if (Utils.GetLeaderboardDivision(TargetRating) > Utils.GetLeaderboardDivision(MultiplayerController.Instance.Rating))
                    {
                        PopupController.Instance.ShowMessage(Utils.LOCA("Leaderboard"), string.Format(Utils.LOCA("You advanced to {0} division!"), GameDefines.FormatTextAsInfo(GameDefines.GetDivisionName(Utils.GetLeaderboardDivision(TargetRating)))), ConfirmLeagueAdvance);
                    }
                    else
                    {
                        GrantNormalReward();
                    }
                }
            }
        }
    }

    private void ConfirmLeagueAdvance()
    {
        // The division's advance items go into the rare buffer, and GrantNormalReward runs as the
        // popup callback. The buffer is cleared afterwards, so the normal rewards start from it
        // empty.
        foreach (GameObject Reward in GetAdvanceRewards(Utils.GetLeaderboardDivision(TargetRating)))
        {
            CombatController.Instance.AddRewardItem(rareRewardsTemp, Reward.GetComponent<BaseItem>());
        }

        PopupController.Instance.ShowRewards(commonRewardsTemp, rareRewardsTemp, 0, GrantNormalReward, true, true);
        rareRewardsTemp.Clear();
    }

    /// <summary>
    /// Any division other than Silver, Gold or Diamond falls through to MasterRewards.
    /// </summary>
    private List<GameObject> GetAdvanceRewards(ELeaderboardDivision division)
    {
        switch (division)
        {
            case ELeaderboardDivision.Silver:
                return SilverRewards;
            case ELeaderboardDivision.Gold:
                return GoldRewards;
            case ELeaderboardDivision.Diamond:
                return DiamondRewards;
        }
        return MasterRewards;
    }

    private void GrantNormalReward()
    {
        int CommonCount;
        int RareCount;

        // A coin flip picks the split. A win gives 2 common and 2 rare items, or 3 common and 1
        // rare. A loss gives 1 and 1, or 2 and 0. A 5% roll adds a skill potion as an extra rare
        // item.
        bool Common = Random.Range(0f, 1f) < 0.5f;
        bool Skillpotion = Random.Range(0f, 1f) < 0.05f;

        if (CombatController.Instance.WonCombat)
        {
            CommonCount = Common ? 2 : 3;
            RareCount = Common ? 2 : 1;
        }
        else
        {
            CommonCount = Common ? 1 : 2;
            RareCount = Common ? 1 : 0;
        }

        for (int Index = 0; Index < CommonCount; Index++)
        {
            // The integer Random.Range excludes its maximum, so any list entry can be chosen. The
            // same item can be drawn more than once.
            CombatController.Instance.AddRewardItem(commonRewardsTemp, CommonRewards[Random.Range(0, CommonRewards.Count)].GetComponent<BaseItem>());
        }
        for (int Index = 0; Index < RareCount; Index++)
        {
            CombatController.Instance.AddRewardItem(rareRewardsTemp, RareRewards[Random.Range(0, RareRewards.Count)].GetComponent<BaseItem>());
        }
        if (Skillpotion)
        {
            CombatController.Instance.AddRewardItem(rareRewardsTemp, SkillPotion.GetComponent<BaseItem>());
        }

        PopupController.Instance.ShowRewards(commonRewardsTemp, rareRewardsTemp, 0, GiveBackConsumables, true, false);
        commonRewardsTemp.Clear();
        rareRewardsTemp.Clear();
    }

    private void GiveBackConsumables()
    {
        // Passes itself as the callback, so it repeats until UsedConsumables is empty and then
        // closes the screen.
        if (CombatController.Instance.UsedConsumables.Count > 0)
        {
            CombatController.Instance.GiveBackConsumables(GiveBackConsumables);
        }
        else
        {
            Close();
        }
    }

    private void ClosingCompleted()
    {
        gameObject.SetActive(false);
        GameController.Instance.Combat.ResultScreenClosed();
    }
}
