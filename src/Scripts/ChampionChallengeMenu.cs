/*
 * Lists the recorded champion scores as selectable monster entries and, after a confirmation
 * popup, starts a combat against the chosen champion at its summary's level. Open stores the
 * encounter to fight in, fills the list and starts a cinematic. Selecting an item locks the list
 * until the popup is answered, and only confirming changes the encounter. Close turns off each
 * summary's monster visuals and ends the cinematic.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionChallengeMenu : MonoBehaviour
{
    #region Public Fields

    public MenuList MenuList;
    public tk2dSlicedSprite Background;
    public tk2dTiledSprite Header;

    #endregion

    protected MonsterEncounter encounter;

    #region Private Methods

    private void Start()
    {
        MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(OnMenuItemSelect);
        MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnSelectionCancelled);
        MenuList.OnItemHovered = new MenuList.ItemHoveredFunction(OnMenuItemHovered);
        gameObject.SetActive(false);
    }

    #endregion

    #region Public Methods

    public void Open(MonsterEncounter encounter)
    {
        this.encounter = encounter;

        MenuList.Clear();

        int numScores = ProgressManager.Instance.ChampionScores.Count;
        // Walks ChampionScores backwards, so the last stored score becomes the first item.
        for (int i = numScores - 1; i >= 0; i--)
        {
            ChampionScore score = ProgressManager.Instance.ChampionScores[i];

            // Each score's ChampionId is resolved through the world data to the Monster that is
            // shown and later fought.
            Monster monster = GameController.Instance.WorldData.GetReferenceable(score.ChampionId).GetComponent<Monster>();

            MenuListItem item = MenuList.AddDisplayable(monster);

            ChampionSummary championSummary = item.GetComponent<ChampionSummary>();
            championSummary.SetMonster(monster);
            championSummaries.Add(championSummary);
        }

        Utils.AdjustSizeToMenu(MenuList, Background, Header);

        MenuList.Open();

        
        GameStateManager.Instance.StartCinematic(this);
    }

    private void Close()
    {
        MenuList.Close();

        foreach (ChampionSummary sum in championSummaries)
        {
            sum.MonsterVisuals.Disable();
        }

        GameStateManager.Instance.EndCinematic(this);
    }

    protected void OnMenuItemSelect(MenuListItem menuItem)
    {
        // Locked so no other item can be chosen while the popup is open; both popup answers unlock
        // it.
        MenuList.SetLocked(true);

        string challengedName = menuItem.GetComponent<ChampionSummary>().Monster.GetName();

        PopupController.Instance.ShowRequest(Utils.LOCA("Challenge", ELoca.UI), string.Format(Utils.LOCA("Challenge {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(challengedName)), new PopupController.PopupDelegate(ChallengeConfirm), new PopupController.PopupDelegate(ChallengeCancel));
    }

    protected void ChallengeConfirm()
    {
        MenuList.SetLocked(false);

        ChampionSummary selected = MenuList.CurrentSelected.GetComponent<ChampionSummary>();

        MonsterEncounter.EncounterConfig config = new MonsterEncounter.EncounterConfig();
        // A champion whose passive lists encounter monsters brings that whole group; an empty or
        // null list means the champion fights alone.
        if (selected.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters != null
            && selected.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters.Count > 0)
        {
            config.Monster = selected.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters.ToArray();
        }
        else
        {
            config.Monster = new GameObject[] { selected.Monster.gameObject }; 
        }
        // The level comes from the summary, which is already the higher of the passive's encounter
        // level and the player's spawn level.
        config.level = selected.LevelValue;
        encounter.PredefinedMonsters = config;

        // Closed before combat starts, so the cinematic has ended first.
        Close();

        encounter.StartCombat();
    }

    protected void ChallengeCancel()
    {
        MenuList.SetLocked(false);
    }

    protected void OnSelectionCancelled()
    {
        Close();
    }

    protected void OnMenuItemHovered(MenuListItem item)
    {
        // Hovering re-runs SetMonster on every visible summary, which refreshes level, visuals,
        // stars and score from the current state.
        for (int i = 0; i < MenuList.ActiveListCount; ++i)
        {
            for (int j = 0; j < MenuList.Lists[i].Count; ++j)
            {
                ChampionSummary summary = MenuList.Lists[i][j].gameObject.GetComponent<ChampionSummary>();
                summary.SetMonster(summary.Monster);
            }
        }
    }

    #endregion

    protected List<ChampionSummary> championSummaries = new List<ChampionSummary>();
}
