/*
 * Shows an NPC's duel challenges as a list that unlocks in order: each challenge is enabled only
 * while every earlier one is marked complete in ProgressManager. Open rebuilds the list, stores
 * the NPC and starts a cinematic. Picking an item reports its index back to that NPC. Both picking
 * and cancelling go through Close, which ends the cinematic.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuelChallengeMenu : MonoBehaviour
{
    public MenuList MenuList;
    public tk2dTiledSprite Header;
    public tk2dSlicedSprite Background;

    protected DuelChallengeNPC npc;
    public bool IsOpen { get; protected set; }

    void Start()
    {
        gameObject.SetActive(false);

        MenuList.OnItemSelected += OnItemSelected;
        MenuList.OnSelectionCancelled += OnSelectionCancelled;
    }

    public void Open(DuelChallengeNPC npc, List<DuelChallengeNPC.Challenge> challenges)
    {
        // A second Open while the menu is already shown is ignored, so the stored NPC and the list
        // are not replaced while in use.
        if (IsOpen)
        {
            return;
        }

        MenuList.Clear();

        completedPreviousChallgenge = true; // used to allow first challenge be selected

        for (int i = 0; i < challenges.Count; ++i)
        {
            AddMenuItem(Utils.LocalizeString(challenges[i].Title), challenges[i].VariableName);
        }

        this.npc = npc;

        GameStateManager.Instance.StartCinematic(this);
        gameObject.SetActive(true);
        IsOpen = true;
        
        Utils.AdjustSizeToMenu(MenuList, Background, Header);
        MenuList.Open();
    }     

    /// <summary>
    /// Trace with A complete, B not, C complete: A is enabled with its icon, B is enabled without
    /// it and clears the flag, so C is disabled and its icon hidden even though it is complete.
    /// </summary>
    private void AddMenuItem(string title, string variable)
    {
        MenuListItem item = MenuList.AddTextItem(title);

        if (completedPreviousChallgenge)
        {
            item.SetDisabled(false);

            if (ProgressManager.Instance.GetBool(variable))
            {
                item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(true);
            }
            else
            {
                item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(false);
                completedPreviousChallgenge = false;
            }
        }
        else
        {
            item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(false);
            item.SetDisabled(true);
        }
    }
    

    public void Close()
    {
        MenuList.Close();
        IsOpen = false;
        npc = null;
        GameStateManager.Instance.EndCinematic(this);
    }

    protected void OnItemSelected(MenuListItem menuItem)
    {
        // Reported before Close, because Close clears npc.
        npc.ChallengeSelected(MenuList.CurrentIndex);
        Close();
    }

    protected void OnSelectionCancelled()
    {
        Close();
    }

    protected List<string> boolsList = new List<string>();
    protected bool completedPreviousChallgenge = true;
}
