/*
 * Runs the title screen: after a title intro it shows either the EAIntro panel or the main menu
 * list, and hands menu choices to the save-game, options and credits screens. Start first switches
 * to MainScene when no GameController exists. Otherwise it resizes the EAIntro boxes to fit the
 * localized text, fills and hides the menu, and sets up the camera, fade and music. A state
 * machine driven by Update and timers moves from TitleIntro through the EAIntro opening, display
 * and closing states to MainMenu. OpenMenu picks the branch from whether the EAIntro has already
 * been shown. Submenus lock the list, and ReturnFromSubMenu unlocks it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public MenuList MenuList;
    public MenuListItem ButtonNewGame;
    public MenuListItem ButtonContinue;
    public MenuListItem ButtonOptions;
    public MenuListItem ButtonCredits;
    public MenuListItem ButtonExit;
    public Vector3 CameraOffset;
    public SaveGameMenu SaveGameMenu;
    public Credits Credits;
    public GameObject EAIntro;
    public tk2dSlicedSprite EAIntroOuterBox;
    public tk2dSlicedSprite EAIntroInnerBox;
    public tk2dTextMesh EAIntroText;
    /// <summary>
    /// Target text width for Asian languages; both boxes grow by the difference from the originally
    /// measured width.
    /// </summary>
    public int AsianIntroTextSize = 350;
    /// <summary>
    /// Word-wrap width given to the EAIntro text in Asian languages.
    /// </summary>
    public int AsianIntroTextWrap = 450;

    protected Vector2 OriginalIntroTextSize;
    protected float originalIntroTextWrap;

    protected enum EState
    {
        TitleIntro,
        EAOpeningAnimation,
        EADisplay,
        EAClosingAnimation,
        MainMenu
    }
    protected EState state;

    void Awake()
    {
        // Activated in Awake, before Start calls InitSavegames on it.
        SaveGameMenu.gameObject.SetActive(true);
        // Measures the text as authored, before localization, to serve as the baseline for the
        // resizing in Start.
        OriginalIntroTextSize = EAIntroText.GetEstimatedMeshBoundsForString(EAIntroText.text).size;
        originalIntroTextWrap = EAIntroText.wordWrapWidth;
    }

    // Use this for initialization
    void Start()
    {
        if (GameController.Instance == null)
        {
            // Without a GameController, this records the current scene's name, loads MainScene and
            // skips the rest of Start.
            GameController.CameFromScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("MainScene");
            return;
        }

        if (OptionsManager.Instance.IsAsianLanguage())
        {
            EAIntroText.wordWrapWidth = AsianIntroTextWrap;
            Vector2 origBox = OriginalIntroTextSize;
            // The boxes grow by the target width minus the original text width: with an original
            // of 300 and a target of 350, delta is 50 and the text moves left by half of it, 25.
            float delta = AsianIntroTextSize - origBox.x;
            EAIntroOuterBox.dimensions = new Vector2(EAIntroOuterBox.dimensions.x + delta, EAIntroOuterBox.dimensions.y);
            EAIntroInnerBox.dimensions = new Vector2(EAIntroInnerBox.dimensions.x + delta, EAIntroInnerBox.dimensions.y);
            EAIntroText.transform.localPosition = new Vector3(EAIntroText.transform.localPosition.x - delta / 2, EAIntroText.transform.localPosition.y, EAIntroText.transform.localPosition.z);
        }
        else
        {
            EAIntroText.GetComponent<Localizer>().Localize(false);
            Vector2 newBox = EAIntroText.GetEstimatedMeshBoundsForString(EAIntroText.text).size;
            Vector2 originalBox = OriginalIntroTextSize;
            // Widens the wrap in steps of 10 until the localized text is no taller than the
            // original. The box keeps its height and grows sideways by the total added wrap width.
            while (newBox.y > originalBox.y)
            {
                EAIntroText.wordWrapWidth += 10;
                newBox = EAIntroText.GetEstimatedMeshBoundsForString(EAIntroText.text).size;
            }

            // Example: if the wrap went from 200 to 230, both boxes widen by 30 and the text
            // shifts left by 15.
            float deltaSize = EAIntroText.wordWrapWidth - originalIntroTextWrap;
            EAIntroOuterBox.dimensions = new Vector2(EAIntroOuterBox.dimensions.x + deltaSize, EAIntroOuterBox.dimensions.y);
            EAIntroInnerBox.dimensions = new Vector2(EAIntroInnerBox.dimensions.x + deltaSize, EAIntroInnerBox.dimensions.y);

            EAIntroText.transform.localPosition = new Vector3(EAIntroText.transform.localPosition.x - deltaSize / 2, EAIntroText.transform.localPosition.y, EAIntroText.transform.localPosition.z);
        }

        state = EState.TitleIntro;

        MenuList.AddMenuItem(ButtonNewGame);
        MenuList.AddMenuItem(ButtonContinue);
        MenuList.AddMenuItem(ButtonOptions);
        MenuList.AddMenuItem(ButtonCredits);
        MenuList.AddMenuItem(ButtonExit);
        MenuList.OnItemSelected = OnItemSelected;
        // The menu and the EAIntro stay hidden until OpenMenu runs.
        MenuList.gameObject.SetActive(false);
        EAIntro.SetActive(false);

        SaveGameMenu.InitSavegames();
        ButtonContinue.SetDisabled(!SaveGameMenu.HasSavegames);

        // The title intro ends by itself after 1.9 seconds unless a continue press in Update skips
        // it.
        Timer.StartTimer(gameObject, 1.9f, OpenMenu, false);

        OverlayController.Instance.StartFadeIn(Color.black, 0.2f);

        GameStateManager.Instance.SetState(GameStateManager.GameStates.MainMenu, 0f);

        var cameraController = GameController.Instance.Camera.GetComponent<CameraController>();
        cameraController.ClearMap();
        cameraController.SetPosition(CameraOffset);
        UIController.Instance.Minimap.Hide(false);


        AudioController.Instance.PlayLevelBGM(AudioController.Instance.MainTheme, 1f, 0.02f);

        UIController.Instance.VersionString.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameController.Instance != null)
        {
            if (state == EState.TitleIntro)
            {
                if (InputController.Instance.GetContinueDown())
                {
                    // Cancels the pending 1.9 second timer so that OpenMenu does not run a second
                    // time.
                    Timer.EndTimers(gameObject);
                    OpenMenu();
                }
            }
            else if (state == EState.EADisplay)
            {
                if (InputController.Instance.GetContinueDown())
                {
                    state = EState.EAClosingAnimation;
                    // Once the EAIntro is dismissed it is marked as shown, so later OpenMenu calls
                    // go straight to the list.
                    GameController.Instance.ShowedEAIntro = true;
                    EAIntro.GetComponent<UIOpeningAnim>().Close(false);
                    // Waits 0.2 s for the closing animation. Because ShowedEAIntro is now true,
                    // that OpenMenu call opens the menu list.
                    Timer.StartTimer(gameObject, 0.2f, OpenMenu, false);
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                }
            }
        }
    }

    protected void OpenMenu()
    {
        if (GameController.Instance.ShowedEAIntro)
        {
            state = EState.MainMenu;
            MenuList.Open();

            // Select continue by default.
            if (!ButtonContinue.IsDisabled)
            {
                // Index 1 is ButtonContinue, the second item added in Start.
                MenuList.SelectByIndex(1, false);
            }
        }
        else
        {
            state = EState.EAOpeningAnimation;
            EAIntro.GetComponent<UIOpeningAnim>().Open();
            // Continue presses are ignored in the EAOpeningAnimation state until this 0.2 s timer
            // switches to EADisplay.
            Timer.StartTimer(gameObject, 0.2f, FinishedEAOpeningAnimation, false);
        }
    }

    void FinishedEAOpeningAnimation()
    {
        state = EState.EADisplay;
    }

    protected void OnItemSelected(MenuListItem item)
    {
        if (item == ButtonNewGame)
        {
            SaveGameMenu.Open(true);
            MenuList.SetLocked(true);
        }
        if (item == ButtonContinue)
        {
            SaveGameMenu.Open(false);
            MenuList.SetLocked(true);
        }
        else if (item == ButtonOptions)
        {
            MenuList.SetLocked(true);
            UIController.Instance.OptionsMenu.MainMenu = this;
            UIController.Instance.OptionsMenu.Open(false);
        }
        else if (item == ButtonCredits)
        {
            MenuList.SetLocked(true);
            Credits.Open();
        }
        else if (item == ButtonExit)
        {
            // Application will automatically not quit in editor
            Application.Quit();
        }
    }

    /// <summary>
    /// Undoes the SetLocked(true) that OnItemSelected applies when it opens a submenu.
    /// </summary>
    public void ReturnFromSubMenu()
    {
        MenuList.SetLocked(false);
    }
}
