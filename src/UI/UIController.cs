/*
 * Holds one global instance that links the game's UI panels and keeps the UI root following the
 * main camera. Awake publishes Instance and activates each panel's root, leaving the skip-intro
 * and saving texts hidden. Start finds the camera, keeps the object across scene loads and writes
 * the build number. Update then snaps the root to the camera every frame.
 */
using UnityEngine;
using Rewired;

public class UIController : MonoBehaviour {
    public static UIController Instance { get; set; }

    public tk2dTextMesh VersionString;

    public CombatUIController CombatUI;

    public IngameMenuController IngameMenu;

    public PopupController PopupController;

    public OverlayController Overlay;

    public MinimapView Minimap;

    public ShadeLayer ShadeLayer;

    public DialogueView Dialogue;

    public TradeMenu TradeMenu;
    public UpgradeMenu UpgradeMenu;

    public MultiChoicePopup MultiChoicePopup;

    public BuffInfoOverlay BuffInfoOverlay;

    public AreaTitle AreaTitle;

    public NameMenu NameMenu;

    public tk2dTextMesh SkipIntro;

    public tk2dTextMesh SavingInfo;

    public ChampionChallengeMenu ChampionChallenge;

    public MonsterArmyMenu MonsterArmy;

    public ButtonPopup ButtonPopup;

    public EvolveMenu EvolveMenu;

    public CheatMenu CheatMenu;

    public DuelChallengeMenu DuelChallenge;

    public OptionsMenu OptionsMenu;

    public ChooseCharacterMenu ChooseCharacter;

    public OnlineArenaMenu OnlineArena;

    public Leaderboard Leaderboard;

    public GameObject MultiplayerDebug;

    protected GameObject cam;

    private void Awake()
    {
        // Set in Awake, before any Start in the same scene runs, so other scripts can use it from
        // their Start.
        Instance = this;
        Overlay.gameObject.SetActive(true);
        CombatUI.gameObject.SetActive(true);
        IngameMenu.gameObject.SetActive(true);
        PopupController.gameObject.SetActive(true);
        Minimap.gameObject.SetActive(true);
        ShadeLayer.gameObject.SetActive(true);
        Dialogue.gameObject.SetActive(true);
        TradeMenu.gameObject.SetActive(true);
        UpgradeMenu.gameObject.SetActive(true);
        MultiChoicePopup.gameObject.SetActive(true);
        BuffInfoOverlay.gameObject.SetActive(true);
        AreaTitle.gameObject.SetActive(true);
        NameMenu.gameObject.SetActive(true);
        SkipIntro.gameObject.SetActive(false);
        SavingInfo.gameObject.SetActive(false);
        ChampionChallenge.gameObject.SetActive(true);
        MonsterArmy.gameObject.SetActive(true);
        ButtonPopup.gameObject.SetActive(true);
        EvolveMenu.gameObject.SetActive(true);
        CheatMenu.gameObject.SetActive(true);
        DuelChallenge.gameObject.SetActive(true);
        OptionsMenu.gameObject.SetActive(true);
        ChooseCharacter.gameObject.SetActive(true);
        OnlineArena.gameObject.SetActive(true);
        Leaderboard.gameObject.SetActive(true);
    }

    void Start()
    {
        // The camera is looked up here, so UpdatePosition needs Start to have run first.
        cam = GameObject.FindWithTag("MainCamera");
        // The UI object survives scene loads, so Instance keeps pointing at a live object.
        DontDestroyOnLoad(gameObject);
        // Joins the four version parts with dots, e.g. build 1.2.3.4.
        VersionString.text =  "build " + GameController.GameVersionMajor + "." + GameController.GameVersionMinor + "." + GameController.GameVersionPatch + "." + GameController.GameVersionBuild;
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        Vector3 camPos = cam.transform.position;
        // Keeps the UI at the camera's x and y, 10 units lower on z.
        camPos.z -= 10;
        transform.position = camPos;
    }

    public void ShowSavingSign()
    {
        SavingInfo.gameObject.SetActive(true);
        // Fades the saving text in over 0.2 seconds, then queues the fade back out to GrayZeroA.
        ColorTween.StartTween(SavingInfo.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, .2f, ColorTween.Type.Linear);
        ColorTween.QueueTween(SavingInfo.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, .2f, ColorTween.Type.Linear, .5f);
    }
}
