/*
 * Persistent central controller: it holds the shared subsystems, keeps registries of the current
 * scene's transitions, doors, torches and similar objects, and runs all scene changes. Levels are
 * loaded additively on top of the persistent main scene. StartSceneChange stores the target and
 * hands a timer to the game-state manager. ChangeScene clears the registries, unloads the old
 * level and loads the new one. OnSceneLoaded, subscribed in Awake, places the player according to
 * ChangeType. There are also routines that reset the player for a new story game or fill the party
 * with test monsters.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public static int GameVersionMajor = 0;
    public static int GameVersionMinor = 10;
    public static int GameVersionPatch = 2;
    public static int GameVersionBuild = 7;
    public static bool IsTestVersion = false;

    /// <summary>
    /// Read by AudioController.PlayBGM. When true, no music is started or faded.
    /// </summary>
    public static bool DisableAudio = false;

    public static int LevelCap = 38;

    public static bool DebugDisableTestLeaderboard = false;

    public static int CurrentSeason = 4;
    
    public enum SceneChangeType
    {
        Undefined,
        ToStartScene,
        ToTestStartScene,
        Transition,
        Teleport,
        ScriptedSceneChange,
        LoadGame,
        ToMainMenu,
        DoorTransition,
        HiddenTransition
    }

    public static GameController Instance { get; set; }
    /// <summary>
    /// Static, so it survives the reload of MainScene. Start reads it to decide which level to load
    /// additively.
    /// </summary>
    public static string CameFromScene { get; set; }
    public CombatController Combat { get; private set; }
    public GameStateManager GameState { get; private set; }
    public List<Transition> Transitions { get; private set; }
    public List<DoorTransition> DoorTransitions { get; set; }
    public List<Door> Doors { get; private set; }
    public List<Torch> Torches { get; private set; }
    public List<GrapplingAnchor> GrapplingAnchors { get; private set; }
    public List<LightAffectedObject> LightAffectedObjects { get; private set; }
    public List<ScriptOwner> ScriptOwners { get; private set; }
    public InputController InputController { get; private set; }

    public GameObject PlayerStartMonster;
    public List<GameObject> MonsterJournalList;
    public List<GameObject> PlayerMonsterTestEquipment;

    public int PlayerTestLevel = 10;

    public CameraController Camera;
    public AudioController Audio;
    public SFXController SFX;
    public Prefabs Prefabs;
    public List<GameObject> CheatItems;
    public ProgressManager ProgressManager;
    public WorldData WorldData;
    public ScriptOwner GlobalScript;
    public SaveGameManager SaveGameManager;
    public InputManager InputManager;
    public GameObject KeeperBattleEncounterData;
    public LayerMask RespawnerAfterLoadMask;
    public OptionsManager OptionsManager;
    public MatchmakingController Matchmaking;
    public MultiplayerController MultiplayerController;
    public List<GameObject> EquipmentAvailableOnlyOnce;

    public List<Monster> EnemiesSpawned { get; set; }
    public string CurrentSceneName { get; set; }
    public bool IsStoryMode { get; set; }
    /// <summary>
    /// Set before each scene load and read by OnSceneLoaded to choose how the player is placed.
    /// </summary>
    public SceneChangeType ChangeType { get; set; }

    public bool ShowedEAIntro { get; set; }

    /// <summary>
    /// These three, together with originPosition, are stored by StartSceneChange and read only
    /// after the next scene finishes loading.
    /// </summary>
    protected bool activatePlayerAfterTeleport = false;
    protected string targetScene = "";
    protected string taggedObject = "";

    public RandomPool DecoRandom { get; protected set; }

    protected Vector2 originPosition;

    public AchievementsManager AchievementsManager { get; private set; }

    void Awake()
    {
        // Set in Awake so AudioController.Instance and other lookups through
        // GameController.Instance work from the first Start onward.
        Instance = this;

        EnemiesSpawned = new List<Monster>();
        Combat = GetComponent<CombatController>();
        GameState = GetComponent<GameStateManager>();
        InputController = GetComponent<InputController>();
        // The per-scene registries start empty. UnloadCurrentScene clears them, and OnSceneLoaded
        // searches Transitions, DoorTransitions and Doors.
        Transitions = new List<Transition>();
        DoorTransitions = new List<DoorTransition>();
        Doors = new List<Door>();
        ScriptOwners = new List<ScriptOwner>();
        Torches = new List<Torch>();
        GrapplingAnchors = new List<GrapplingAnchor>();
        LightAffectedObjects = new List<LightAffectedObject>();
        AchievementsManager = new AchievementsManager();

        // Every scene load, including the additive level loads, passes through OnSceneLoaded from
        // here on.
        SceneManager.sceneLoaded += OnSceneLoaded;

        WorldData.BuildReferenceablesCache();
        OptionsManager.InitOptions();

        DecoRandom = new RandomPool();
        DecoRandom.Init(1000);

        Debug.Log("Graphics Device: " + SystemInfo.graphicsDeviceName);
    }

    void Start()
    {
        // Keeps this controller and the global script alive when MainScene is reloaded from the
        // main menu in single mode.
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(GlobalScript.gameObject);

        Debug.Log("Game Version: " + GameVersionMajor + "." + GameVersionMinor + "." + GameVersionPatch + "." + GameVersionBuild);

        if (GlobalScript.Nodes.Count == 0)
        {
            Debug.LogError("ERROR! Global Scripts empty!");
        }
        else
        {
            foreach (ScriptNode sn in GlobalScript.Nodes)
            {
                // All dialogue in the global script is shown at the centre position.
                if (sn is DialogueAction)
                {
                    (sn as DialogueAction).UseCenterPosition = true;
                }
            }
        }
        
        // Bootstraps the first level only when MainScene is the active scene. A scene recorded in
        // CameFromScene is reloaded as a test start, unless it is the main menu. With no recorded
        // scene, a fixed test level is loaded.
        if (SceneManager.GetActiveScene().name == "MainScene")
        {
            if (CameFromScene != null)
            {
                if (CameFromScene != "MainMenu")
                {
                    ChangeType = SceneChangeType.ToTestStartScene;
                    InitPlayerTestSetup();
                }
                CurrentSceneName = CameFromScene;
                SceneManager.LoadScene(CameFromScene, LoadSceneMode.Additive);
            }
            else
            {
               
                ChangeType = SceneChangeType.ToTestStartScene;
                CurrentSceneName = "KeeperStronghold_CenterStairwell";
                SceneManager.LoadScene(CurrentSceneName, LoadSceneMode.Additive);
                InitPlayerTestSetup();
            }
        }
    }

    /// <summary>
    /// Starts a new story game: resets the player, loads the intro level additively, and starts the
    /// intro music. OnSceneLoaded handles this as ToStartScene.
    /// </summary>
    public void LoadStartingArea()
    {
        IsStoryMode = true;
        InitPlayerStartSetup();

        ChangeType = SceneChangeType.ToStartScene;
        CurrentSceneName = "MountainPath_Intro";
        SceneManager.LoadScene(CurrentSceneName, LoadSceneMode.Additive);

        Audio.PlayLevelBGM(Audio.Intro);
    }

    public void InitPlayerStartSetup()
    {    

        ClearPlayerData();

        PlayerController.Instance.Gold = 100;
        PlayerController.Instance.Inventory.InitStartSetup();

        PlayerController.Instance.CurrentSpawnLevel = 6;
        PlayerController.Instance.CurrentSpawnExp = 0;

        // Hatches the first four journal entries, so MonsterJournalList must hold at least four
        // prefabs.
        for (int i = 0; i < 4; i++)
        {
            ProgressManager.Instance.HatchMonster(MonsterJournalList[i].GetComponent<Monster>());
        }
    }

    public void ClearPlayerData(bool addDefaultValues = true)
    {
        // Clears menus, player, progress and map data together. addDefaultValues is passed only to
        // ProgressManager.Clear.
        MenuList.MenuStack.Clear();
        PlayerController.Instance.Clear();
        ProgressManager.Instance.Clear(addDefaultValues);
        UIController.Instance.IngameMenu.Map.Clear();
    }


    protected void InitPlayerTestSetup()
    {
        PlayerController.Instance.Inventory.InitStartSetup();
        PlayerController.Instance.Gold = 12500;
        PlayerController.Instance.CurrentSpawnLevel = 12;
        PlayerController.Instance.CurrentSpawnExp = 0;

        PlayerController.Instance.CharacterVisuals = ECharacterVisuals.Male;

        // Progress is cleared after the inventory, gold and spawn values above have been set. The
        // save slot is fixed for test runs.
        ProgressManager.Instance.Clear(true);
        SaveGameManager.FillChampionScores();
        SaveGameManager.SaveGameSlot = 8;

        AddPlayerTestMonsters();

        // Reorders the party. With Active = [A0,A1,A2,A3] and Inactive = [I0..In], A1..A3 move to
        // the end of Inactive. Active then becomes [I0, In, A0, I1], and I0, I1 and In are removed
        // from Inactive. This needs at least four Active and three Inactive monsters.
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[1]);
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[2]);
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[3]);

        PlayerController.Instance.Monsters.Active.RemoveRange(1, 3);

        PlayerController.Instance.Monsters.Active.Insert(0, PlayerController.Instance.Monsters.Inactive[0]);
        PlayerController.Instance.Monsters.Active.Insert(1, PlayerController.Instance.Monsters.Inactive[PlayerController.Instance.Monsters.Inactive.Count - 4]);
        PlayerController.Instance.Monsters.Active.Insert(3, PlayerController.Instance.Monsters.Inactive[1]);
        PlayerController.Instance.Monsters.Inactive.RemoveRange(0, 2);
        PlayerController.Instance.Monsters.Inactive.RemoveRange(PlayerController.Instance.Monsters.Inactive.Count - 4, 1);
        
        // Index 2 is now A0, the monster that was first in Active before the reorder.
        PlayerController.Instance.Follower.Monster = PlayerController.Instance.Monsters.Active[2];
        PlayerController.Instance.Follower.SetVisuals(PlayerController.Instance.Monsters.Active[2]);

        ProgressManager.Instance.SetBool("enableMonsterJournal", true);
    }

    public void AddPlayerTestMonsters()
    {
        // Adds every journal prefab at PlayerTestLevel. Equipment is paired by index, so monsters
        // past the end of PlayerMonsterTestEquipment get no weapon.
        for (int i = 0; i < MonsterJournalList.Count; i++)
        {
            Monster m = PlayerController.Instance.Monsters.AddMonsterByPrefab( MonsterJournalList[i], EShift.Normal, false );
            m.SetLevel(PlayerTestLevel);
            if (i < PlayerMonsterTestEquipment.Count)
            {
                m.Equipment.Equip(PlayerMonsterTestEquipment[i].GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);
            }
        }
    }


    public void AddPlayerTestMonstersID(int ID, int Level)
    {
        for (int i = 0; i < MonsterJournalList.Count; i++)
        {
            // Adds only the monster at index ID. An ID outside the list adds nothing.
            if (i == ID)
            {
                Monster m = PlayerController.Instance.Monsters.AddMonsterByPrefab(MonsterJournalList[i], EShift.Normal, false);
                m.SetLevel(Level);
                if (i < PlayerMonsterTestEquipment.Count)
                {
                    m.Equipment.Equip(PlayerMonsterTestEquipment[i].GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);
                }
            }
        }
    }

    public void StartSceneChange(string targetScene, Vector2 originPosition, SceneChangeType changeType, float timer, string taggedObject = "", bool activatePlayerAfterTeleport = false)
    {
        this.activatePlayerAfterTeleport = activatePlayerAfterTeleport;
        this.taggedObject = taggedObject;
        this.targetScene = targetScene;
        this.originPosition = originPosition;
        
        // The state manager counts down timer while in PreparingChangeScene. ChangeType is set in
        // the same call, before OnSceneLoaded later reads it.
        GameState.SetState(GameStateManager.GameStates.PreparingChangeScene, timer);
        ChangeType = changeType;
    }

    public void ChangeScene()
    {
        // Must run while CurrentSceneName still names the old level, because the unload uses it.
        UnloadCurrentScene();

        // Clears the respawner registered in the old level, since the next level registers its
        // own.
        PlayerController.Instance.RegisteredPlayerRespawnerId = -1;
        PlayerController.Instance.RegisteredPlayerRespawner = null;

        PlayerController.Instance.EndTransition();
        CurrentSceneName = targetScene;
        SceneManager.LoadScene(targetScene, LoadSceneMode.Additive);

        // Load completion arrives through OnSceneLoaded, which sets Exploring in most branches.
        GameState.SetState(GameStateManager.GameStates.ChangingScene, 0);

        GameState.ClearCinematicSources();
    }


    public void UnloadCurrentScene()
    {
        // Clearing here means the next level's registrations are not mixed with stale objects from
        // the old level.
        Transitions.Clear();
        DoorTransitions.Clear();
        Doors.Clear();
        ScriptOwners.Clear();
        Torches.Clear();
        GrapplingAnchors.Clear();
        LightAffectedObjects.Clear();

        // Spawned enemies are destroyed explicitly, separately from the scene unload below.
        foreach (Monster m in EnemiesSpawned)
        {
            Destroy(m.gameObject);
        }

        EnemiesSpawned.Clear();

        // Runs asynchronously, so the old level can still exist while the new one loads.
        SceneManager.UnloadSceneAsync(CurrentSceneName);
    }

    protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (ChangeType == SceneChangeType.Transition ||
            ChangeType == SceneChangeType.HiddenTransition)
        {
            // Expects every level to contain a MapSettings-tagged object. A missing one throws on
            // GetComponent.
            GameObject go = GameObject.FindWithTag("MapSettings");
            MapSettings ms = go.GetComponent<MapSettings>();
            ms.UpdateMinimap();

            foreach (Door door in Doors)
            {
                door.CheckIfDoorWasOpened();
            }

            Transition target = null;
            float distanceTarget = float.MaxValue;
            Vector2 tilePosition = PlayerController.Instance.Minimap.CurrentEntry.Position;

            foreach (Transition trans in Transitions)
            {
                // Shifts each transition by the current minimap tile times 480 horizontally and
                // 320 vertically before comparing distances. For example, tile (2,1) adds (960,
                // 320).
                Vector2 transitionTest = trans.transform.position + new Vector3(tilePosition.x * 30 * 16, tilePosition.y * 20 * 16);
                float distance = Vector2.Distance(originPosition, transitionTest);
                if (distance < distanceTarget)
                {
                    target = trans;
                    distanceTarget = distance;
                }
            }

            // Exploring is set here only if a transition was found. Otherwise the state stays as
            // it was.
            if (target != null)
            {
                target.AppearAfterSceneChange();
                GameState.SetState(GameStateManager.GameStates.Exploring, 0);

                UIController.Instance.Minimap.UpdateKeys();
            }

            UIController.Instance.AreaTitle.Show();
            // Saves after every transition, once the player has appeared on the new map.
            SaveGameManager.SaveGame();
            PlayerController.Instance.Minimap.UpdatePlayerPosition();
            UIController.Instance.Minimap.ResetPlayerPosition();

            if (ChangeType == SceneChangeType.HiddenTransition) {
                AchievementsManager.Instance.OnEnteredHiddenTransition();
            }
        }
        else if (ChangeType == SceneChangeType.DoorTransition)
        {
            GameObject go = GameObject.FindWithTag("MapSettings");
            MapSettings ms = go.GetComponent<MapSettings>();
            ms.UpdateMinimap();

            // Same nearest-target search as for Transition, but over DoorTransitions, without
            // re-checking doors or the hidden-transition achievement.
            DoorTransition target = null;
            float distanceTarget = float.MaxValue;
            Vector2 tilePosition = PlayerController.Instance.Minimap.CurrentEntry.Position;
            foreach (DoorTransition trans in DoorTransitions)
            {
                Vector2 transitionTest = trans.transform.position + new Vector3(tilePosition.x * 30 * 16, tilePosition.y * 20 * 16);
                float distance = Vector2.Distance(originPosition, transitionTest);
                if (distance < distanceTarget)
                {
                    target = trans;
                    distanceTarget = distance;
                }
            }

            if (target != null)
            {
                target.AppearAfterSceneChange();
                GameState.SetState(GameStateManager.GameStates.Exploring, 0);

                UIController.Instance.Minimap.UpdateKeys();
            }            

            UIController.Instance.AreaTitle.Show();
            SaveGameManager.SaveGame();
            PlayerController.Instance.Minimap.UpdatePlayerPosition();
            UIController.Instance.Minimap.ResetPlayerPosition();
        }
        else if (ChangeType == SceneChangeType.Teleport)
        {
            GameObject go = GameObject.FindWithTag("MapSettings");
            MapSettings ms = go.GetComponent<MapSettings>();
            ms.UpdateMinimap();

            // Uses the first Teleporter-tagged object, so each teleport target level is expected
            // to hold one.
            GameObject targetObject = GameObject.FindWithTag("Teleporter");

            PlayerController.Instance.gameObject.SetActive(true);

            targetObject.GetComponent<Teleporter>().AppearAfterSceneChange();
            GameState.SetState(GameStateManager.GameStates.Exploring, 0);

            UIController.Instance.Minimap.UpdateKeys();
            UIController.Instance.AreaTitle.Show();
            SaveGameManager.SaveGame();
        }
        else if (ChangeType == SceneChangeType.ToTestStartScene || 
            ChangeType == SceneChangeType.ToStartScene ||
            ChangeType == SceneChangeType.ScriptedSceneChange)
        {
            GameObject go = GameObject.FindWithTag("MapSettings");
            // The player is placed at the MapSettings object by default. A scripted change may
            // name a tag to use instead.
            GameObject posObject = go;
            if (ChangeType == SceneChangeType.ScriptedSceneChange)
            {
                if (activatePlayerAfterTeleport)
                {
                    PlayerController.Instance.gameObject.SetActive(true);
                    activatePlayerAfterTeleport = false;
                }

                if (taggedObject != null && taggedObject != string.Empty)
                {
                    GameObject tagObject = GameObject.FindWithTag(taggedObject);
                    if (tagObject != null)
                    {
                        posObject = tagObject;
                    }
                    else
                    {
                        Debug.LogWarning("Didn't find tagged object for Teleport: " + taggedObject);
                    }

                    // Reset so a later scripted change without a tag does not reuse this one.
                    taggedObject = string.Empty;
                }
            }
            

            if (go != null)
            {
                MapSettings ms = go.GetComponent<MapSettings>();
                PlayerController.Instance.Physics.SetPlayerOnGround(posObject.transform.position);
                ms.UpdateMinimap();
            }


            // If the level has an intro script object, its position replaces the position chosen
            // above.
            GameObject introObject = GameObject.FindWithTag("IntroScript");
            if (introObject != null)
            {
                PlayerController.Instance.Physics.SetPlayerPosition(introObject.transform.position);
            }

            if (ChangeType == SceneChangeType.ToStartScene)
            {
                // At the story start the player stays hidden, which leaves the intro script object
                // to drive the scene.
                PlayerController.Instance.gameObject.SetActive(false);
            }

            CameraController.Instance.AssignMap();
            GameState.SetState(GameStateManager.GameStates.Exploring, 0);
            CameraController.Instance.FocusPlayer();

            OverlayController.Instance.StartFadeIn(Color.black, 2f);
        }
        else if (ChangeType == SceneChangeType.LoadGame)
        {
            CameraController.Instance.AssignMap();
            GameState.SetState(GameStateManager.GameStates.Exploring, 0);

            UIController.Instance.IngameMenu.Map.InitMapTiles();

            CameraController.Instance.FocusPlayer();
            

            GameObject go = GameObject.FindWithTag("MapSettings");
            go.GetComponent<MapSettings>().UpdateMinimap();

            UIController.Instance.Minimap.Show();

            // After loading a save, a player standing inside a respawner trigger or a moveable
            // obstacle on the masked layers is moved to the map settings position. The loop stops
            // at the first such hit.
            Collider2D[] overlappingColliders = Physics2D.OverlapPointAll(PlayerController.Instance.transform.position, RespawnerAfterLoadMask);
            
            foreach (Collider2D c in overlappingColliders)
            {
                if (c != null)
                {
                    if (c.GetComponent<AfterLoadRespawner>() != null || c.GetComponent<MoveableObstacle>() != null)
                    {
                        PlayerController.Instance.Physics.PhysObject.PositionPlayerAtMapSettings();
                        break;
                    }
                }
            }

            UIController.Instance.AreaTitle.Show();

            OverlayController.Instance.StartFadeIn(Color.black, 2f);
        }
        else if( ChangeType == SceneChangeType.ToStartScene )
        {
            GameObject introObject = GameObject.FindWithTag("IntroScript");
            PlayerController.Instance.Physics.SetPlayerPosition(introObject.transform.position);

            CameraController.Instance.AssignMap();
            GameState.SetState(GameStateManager.GameStates.Exploring, 0);
            CameraController.Instance.FocusPlayer();

            OverlayController.Instance.StartFadeIn(Color.black, 2f);
        }                
        else if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            CameFromScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("MainScene");
        }

        // Runs after every scene load, whatever the change type, so each water object rechecks
        // whether the player is in it.
        GameObject[] waterList = GameObject.FindGameObjectsWithTag("Water");
        foreach (GameObject go in waterList)
        {
            go.GetComponent<Water>().CheckPlayerWaterState(false);
        }
    }

    public void RequestSkipCutscene()
    {
        // Only the first cutscene found is asked to skip. With none present nothing happens.
        BaseCutscene cutscene = FindObjectOfType<BaseCutscene>();
        if (cutscene != null)
        {
            cutscene.RequestSkip();
        }
    }
}
