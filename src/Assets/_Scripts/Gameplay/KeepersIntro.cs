/*
 * Runs the intro cutscene in which the player picks a familiar and then sees the keepers. Start
 * registers the familiar buttons with the menu and hides the keepers, familiars and info panel.
 * Update opens the menu once StartFamiliarChoice is set and the choice is not yet complete.
 * Hovering fills in the name, stats and element icons. Selecting asks for confirmation, and
 * confirming adds the familiar and sets FamiliarChoiceCompleted. Two seconds later ShowKeepers
 * fades everyone in. After 22 more seconds HideOtherKeepers fades them out, sets IntroPlayed,
 * animates the big art and spawns the first encounter. Skip jumps to that end state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeepersIntro : BaseCutscene
{
    public List<GameObject> Keepers;
    public List<GameObject> Familiars;
    public List<SelectFamiliarButton> FamiliarButtons;
    public GameObject BlackLayer;
    public GameObject ProtagonistBig;
    public GameObject FamiliarBig;

    public MenuList SelectFamiliarMenu;

    public MonsterEncounter FirstEncounter;
    public ScriptOwner IntroScript;

    public GameObject FamiliarInfoRoot;
    public tk2dTextMesh FamiliarName;
    public BaseStatsView FamiliarBaseStats;

    public List<tk2dSprite> ElementSprites;
    public List<tk2dTextMesh> ElementNames;

    /// <summary>
    /// Set when the naming phase begins or on Skip. From then on CanBeSkipped returns false.
    /// </summary>
    protected bool namindStarted;
    /// <summary>
    /// Stops Skip from running HideOtherKeepers a second time once the timed call has already
    /// happened.
    /// </summary>
    protected bool keepersHidden;
    /// <summary>
    /// Elements already shown on the info panel for the hovered familiar. Neutral is always
    /// pre-added, so it never takes a slot.
    /// </summary>
    protected List<EElement> DisplayedElements = new List<EElement>();

    void Start()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        foreach(SelectFamiliarButton button in FamiliarButtons)
        {
            SelectFamiliarMenu.AddMenuItem(button.MenuItem);
        }

        SelectFamiliarMenu.OnItemHovered = OnFamiliarButtonHovered;
        SelectFamiliarMenu.OnItemSelected = OnFamiliarButtonSelected;

        FamiliarInfoRoot.SetActive(false);
        FamiliarBig.SetActive(false);

        foreach(GameObject keeper in Keepers)
        {
            keeper.SetActive(false);
        }

        foreach(GameObject familiar in Familiars)
        {
            familiar.SetActive(false);
        }

        UIController.Instance.SkipIntro.gameObject.SetActive(false);

        // On a later visit, after the choice is completed, the selection visuals are hidden at
        // once instead of being replayed.
        if (ProgressManager.Instance.GetBool("FamiliarChoiceCompleted"))
        {
            BlackLayer.SetActive(false);
            ProtagonistBig.SetActive(false);
            foreach (SelectFamiliarButton button in FamiliarButtons)
            {
                button.gameObject.SetActive(false);
            }
        }
        else
        {
            PlayerController.Instance.Physics.SetPlayerPosition(PlayerController.Instance.transform.position, true);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GameController.Instance == null)
        {
            return;
        }

        // The !IsOpen check makes the open call and the panel tweens run once per opening rather
        // than on every frame.
        if (ProgressManager.Instance.GetBool("StartFamiliarChoice") && !ProgressManager.Instance.GetBool("FamiliarChoiceCompleted") &&
            !SelectFamiliarMenu.IsOpen)
        {
            SelectFamiliarMenu.Open(true);

            FamiliarInfoRoot.SetActive(true);

            // The info panel grows from zero height and slides in from 30 units to the right over
            // 0.1 s. ConfirmSelectFamiliar plays the reverse.
            ScaleTween.StartTween(FamiliarInfoRoot, new Vector2(1, 0), Vector2.one, 0.1f);
            PositionTween.StartTween(FamiliarInfoRoot, FamiliarInfoRoot.transform.localPosition + Vector3.right * 30, FamiliarInfoRoot.transform.localPosition, 0.1f);
        }
    }

    void ShowKeepers()
    {
        foreach (GameObject keeper in Keepers)
        {
            keeper.gameObject.SetActive(true);
            // The sprite is set to transparent gray right away, then faded to Gray over one
            // second.
            keeper.GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
            ColorTween.StartTween(keeper, GameDefines.GrayZeroA, GameDefines.Gray, 1.0f, ColorTween.Type.Linear);
        }
        foreach (GameObject familiar in Familiars)
        {
            familiar.gameObject.GetComponent<FamiliarNPC>().UpdateFamiliarVisuals();
            familiar.gameObject.GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
            ColorTween.StartTween(familiar, GameDefines.GrayZeroA, GameDefines.Gray, 1.0f, ColorTween.Type.Linear);
            familiar.gameObject.SetActive(true);
        }

        ShowPlayer();

        // The timer belongs to this gameObject, so Skip's EndTimers cancels it if it has not yet
        // fired.
        Timer.StartTimer(gameObject, 22, HideOtherKeepers);
    }

    void ShowPlayer()
    {
        PlayerController.Instance.gameObject.SetActive(true);
        ColorTween.StartTween(PlayerController.Instance.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 1.0f, ColorTween.Type.Linear);
        // The follower shows the first active monster, the same one ConfirmSelectFamiliar assigned
        // to it.
        PlayerController.Instance.Follower.SetVisuals(PlayerController.Instance.Monsters.Active[0]);
        // Direction is cast to int and scales a 48-unit offset along x, placing the follower in
        // front of the player.
        PlayerController.Instance.Follower.ForcePosition(PlayerController.Instance.transform.position + (int)PlayerController.Instance.Direction * Vector3.right * 48, 1);
    }

    void HideOtherKeepers()
    {
        HideOtherKeepers(true);
    }

    /// <summary>
    /// Skip passes false here, because it runs its own immediate fades instead of the delayed
    /// slide-out, black fade and naming timer.
    /// </summary>
    void HideOtherKeepers(bool triggerTweens)
    {
        keepersHidden = true;

        ProgressManager.Instance.SetBool("IntroPlayed", true);

        foreach (GameObject keeper in Keepers)
        {
            ColorTween.StartTween(keeper, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear);
        }
        foreach (GameObject familiar in Familiars)
        {
            ColorTween.StartTween(familiar, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear);
            ParticleSystem[] psList = familiar.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in psList)
            {
                ps.Stop();
            }
        }

        if (triggerTweens)
        {
            if(PlayerController.Instance.CharacterVisuals == ECharacterVisuals.Male)
            {
                // These tweens are staggered by their last arguments (1, 1.2, 14, 14.5 and 15), in
                // step with the 14-second NamingStarted timer below.
                PositionTween.StartTween(ProtagonistBig, ProtagonistBig.transform.localPosition, ProtagonistBig.transform.localPosition + Vector3.left * 200, 0.5f, PositionTween.Type.Decelerated, 1);

                var familiar = PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>();
                if (familiar.FamiliarType == EFamiliar.Wolf)
                {
                    FamiliarBig.SetActive(true);
                    PositionTween.StartTween(FamiliarBig, FamiliarBig.transform.localPosition, FamiliarBig.transform.localPosition + Vector3.left * 200, 0.5f, PositionTween.Type.Decelerated, 1.2f);
                    ColorTween.StartTween(FamiliarBig, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear, 14);
                }


                ColorTween.StartTween(ProtagonistBig, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear, 14.5f);
            }
            
            ColorTween.StartTween(BlackLayer, GameDefines.Black, GameDefines.BlackZeroA, 1.0f, ColorTween.Type.Linear, 15);
            Timer.StartTimer(gameObject, 14, NamingStarted);
        }

        // For non-male visuals, the big protagonist art is hidden outright instead of being
        // animated.
        if (PlayerController.Instance.CharacterVisuals != ECharacterVisuals.Male)
        {
            ProtagonistBig.SetActive(false);
        }

        // The first encounter's enemies are spawned on both the timed path and the Skip path.
        FirstEncounter.SpawnEnemies();
    }

    void NamingStarted()
    {
        namindStarted = true;
        // The skip button is hidden once naming starts, matching CanBeSkipped turning false.
        UIController.Instance.SkipIntro.gameObject.SetActive(false);
    }

    public void OnFamiliarButtonHovered(MenuListItem menuItem)
    {
        var monster = menuItem.GetComponent<SelectFamiliarButton>().FamiliarPrefab.GetComponent<Monster>();

        FamiliarName.text = monster.GetName();
        FamiliarBaseStats.DisplayBaseStats(monster);

        int currentSlot = 0;

        DisplayedElements.Clear();
        DisplayedElements.Add(EElement.Neutral);

        // Each damage skill whose element is not yet shown fills the next slot in ElementSprites
        // and ElementNames. For skills Neutral, Fire, Fire, only Fire is shown, in slot 0.
        foreach (GameObject skillObject in monster.gameObject.GetComponent<SkillManager>().BaseSkills)
        {
            ActionDamage actionDamage = skillObject.GetComponent<ActionDamage>();
            if (actionDamage != null && 
                !DisplayedElements.Contains(actionDamage.Element))
            {
                ElementSprites[currentSlot].SetSprite(GameDefines.GetElementIconString(actionDamage.Element));
                ElementNames[currentSlot].text = GameDefines.GetElementAsString(actionDamage.Element);
                ++currentSlot;

                DisplayedElements.Add(actionDamage.Element);
            }
        }
    }

    public void OnFamiliarButtonSelected(MenuListItem menuItem)
    {
        var monster = menuItem.GetComponent<SelectFamiliarButton>().FamiliarPrefab.GetComponent<Monster>();

        // The menu stays locked while the popup is open. CancelSelectFamiliar unlocks it, and
        // confirming closes it instead.
        SelectFamiliarMenu.SetLocked(true);
        PopupController.Instance.ShowRequest(Utils.LOCA("Selected Familiar", ELoca.UI), string.Format(Utils.LOCA("Choose {0} as your Familiar?", ELoca.UI), GameDefines.FormatTextAsInfo(Utils.LOCA(monster.GetName(), ELoca.UI))), ConfirmSelectFamiliar, CancelSelectFamiliar, false);
    }

    public void ConfirmSelectFamiliar()
    {
        // The familiar added is the menu's CurrentSelected item, not the MenuListItem passed to
        // OnFamiliarButtonSelected.
        PlayerController.Instance.Monsters.AddMonsterByPrefab(SelectFamiliarMenu.CurrentSelected.GetComponent<SelectFamiliarButton>().FamiliarPrefab, EShift.Normal, false);
        PlayerController.Instance.Follower.Monster = PlayerController.Instance.Monsters.Active[0];

        ProgressManager.Instance.SetBool("FamiliarChoiceCompleted", true);

        foreach (SelectFamiliarButton button in FamiliarButtons)
        {
            ColorTween.StartTween(button.FamiliarSprite, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear);
            ParticleSystem[] psList = button.FamiliarSprite.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in psList)
            {
                ps.Stop();
            }
        }

        // The keepers appear two seconds later, after the button sprites have faded out.
        Timer.StartTimer(gameObject, 2, ShowKeepers);

        SelectFamiliarMenu.Close(true);

        ScaleTween.StartTween(FamiliarInfoRoot, Vector2.one, new Vector2(1, 0), 0.1f);
        PositionTween.StartTween(FamiliarInfoRoot, FamiliarInfoRoot.transform.localPosition, FamiliarInfoRoot.transform.localPosition + Vector3.left * 30, 0.1f);
    }

    public void CancelSelectFamiliar()
    {
        SelectFamiliarMenu.SetLocked(false);
    }

    /// <summary>
    /// Skipping sets both flags, so the intro counts as finished, closes any dialogue and clears
    /// the script's pending impulses before forcing the final visual state.
    /// </summary>
    protected override void Skip()
    {
        ProgressManager.Instance.SetBool("SecondIntroSkipped", true);
        ProgressManager.Instance.SetBool("FinishedIntro", true);

        if (DialogueView.Instance.IsOpen)
        {
            DialogueView.Instance.Close();
        }

        UIController.Instance.SkipIntro.gameObject.SetActive(false);
        IntroScript.ClearImpulses();

        foreach (SelectFamiliarButton button in FamiliarButtons)
        {
            SelectFamiliarMenu.AddMenuItem(button.MenuItem);
        }

        SelectFamiliarMenu.OnItemHovered = OnFamiliarButtonHovered;
        SelectFamiliarMenu.OnItemSelected = OnFamiliarButtonSelected;

        FamiliarInfoRoot.SetActive(false);
        FamiliarBig.SetActive(false);

        // If the timed HideOtherKeepers already ran, its fades and encounter spawn are not
        // repeated.
        if (!keepersHidden)
        {
            HideOtherKeepers(false);
        }

        if (PlayerController.Instance.CharacterVisuals == ECharacterVisuals.Male)
        {
            ColorTween.StartTween(ProtagonistBig, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear);

            var familiar = PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>();
            if (familiar.FamiliarType == EFamiliar.Wolf)
            {
                ColorTween.StartTween(FamiliarBig, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f, ColorTween.Type.Linear);
            }
        }

        ColorTween.StartTween(BlackLayer, GameDefines.Black, GameDefines.BlackZeroA, 1.0f, ColorTween.Type.Linear);

        // Cancels every pending timer on this object (ShowKeepers, HideOtherKeepers,
        // NamingStarted). That is why the player is shown below if ShowKeepers never ran.
        Timer.EndTimers(gameObject);

        if (!PlayerController.Instance.gameObject.activeSelf)
        {
            ShowPlayer();
        }

        // Setting this makes CanBeSkipped false, so Skip cannot run twice.
        namindStarted = true;
    }

    protected override bool CanBeSkipped()
    {
        // Skipping is allowed only after the familiar is chosen, and only until the intro is
        // finished or naming has begun.
        return ProgressManager.Instance.GetBool("FamiliarChoiceCompleted") && !ProgressManager.Instance.GetBool("FinishedIntro") && !namindStarted;
    }
}
