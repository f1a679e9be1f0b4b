/*
 * Writes and reads story save games, settings, video settings and keyboard bindings as files under
 * a per-user folder, and repairs older saves when they load. Paths are built under My Documents,
 * with the app's persistent data folder as a fallback, plus a relative form of the primary path;
 * GetSavegameReadPath picks the newest copy among these. SaveGame moves the current save into a
 * backup location, writes a new binary save, reads it back, and restores the backup if that read
 * fails. Loading a save fills the controllers from the data, loads its scene additively and then
 * applies version-gated migrations. At Awake, .dat and .xml files from the older base folder are
 * moved into the per-user folder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using  System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using  System.Runtime.Serialization.Formatters;
using System.Xml.Serialization;
using System.Text;
using  System.Runtime.Serialization;

public class SaveGameManager : MonoBehaviour
{
    /// <summary>
    /// Zero-based slot. SaveGame turns it into a one-based file name, so slot 0 writes
    /// Savegame1.dat.
    /// </summary>
    public int SaveGameSlot { get; set; }
    /// <summary>
    /// Holds the save being applied only while LoadSaveGame(SaveGameData, int) runs, and is set
    /// back to null at its end.
    /// </summary>
    public SaveGameData CurrentlyLoadedData { get; set; }
    /// <summary>
    /// Monster references that FillChampionScores passes to ChampionKilled: Minitaur, Monk and
    /// MechGolem.
    /// </summary>
    public Monster Minitaur;
    public Monster MechGolem;
    public Monster Monk;
    public Monster Specter;

    /// <summary>
    /// Not a separate singleton. It returns the manager that GameController holds, so it works only
    /// once GameController.Instance exists.
    /// </summary>
    public static SaveGameManager Instance { get { return GameController.Instance.SaveGameManager; } }

    void Awake()
    {
        // Runs before any save is read, so legacy files are already in the per-user folder when
        // the read paths are resolved.
        DetectAndMoveLegacySaves();
    }


    /// <summary>
    /// Opens a file for writing with File.Create, which creates the file or truncates an existing
    /// one, after creating its directory if needed. The caller owns the returned stream and must
    /// close it. Returns null if both locations fail.
    /// </summary>
    public FileStream GetSavegameFile(string fileName)
    {
        FileStream file = null;
        try
        {
            string path = GetSavegamePath(fileName);
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            file = File.Create(path);
        }
        catch (Exception e)
        {
            Debug.Log("InitSavegames exception: " + e);
        }
        // If the primary location under My Documents threw an exception, the same file name is
        // tried under the persistent data folder.
        if (file == null) // try fallback path
        {
            try
            {
                string path = GetFalllbackPath(fileName);
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                file = File.Create(path);
            }
            catch (Exception e)
            {
                Debug.Log("Fallback Savegame exception: " + e);
            }
        }
        return file;
    }

    /// <summary>
    /// Compares last-write times of the primary, fallback and relative paths. A missing file counts
    /// as DateTime.MinValue. The relative path wins only if it is strictly newer than both others,
    /// and the fallback only if strictly newer than the primary. Ties, and the case where no file
    /// exists, return the primary path, so the result may name a file that does not exist.
    /// </summary>
    public String GetSavegameReadPath(String fileName)
    {
        DateTime primary = DateTime.MinValue;
        if (File.Exists(GetSavegamePath(fileName)))
        {
            primary = File.GetLastWriteTime(GetSavegamePath(fileName));
        }
        DateTime fallback = DateTime.MinValue;
        if (File.Exists(GetFalllbackPath(fileName)))
        {
            fallback = File.GetLastWriteTime(GetFalllbackPath(fileName));
        }
        DateTime relative = DateTime.MinValue;
        // This path has no root, so File.Exists resolves it against the process working directory.
        if (File.Exists(GetRelativeSavegamePath(fileName)))
        {
            relative = File.GetLastWriteTime(GetRelativeSavegamePath(fileName));
        }

        if (relative > primary && relative > fallback)
        {
            return GetRelativeSavegamePath(fileName);
        }
        if (fallback > primary)
        {
            return GetFalllbackPath(fileName);
        }
        return GetSavegamePath(fileName);
    }

    /// <summary>
    /// Writes only in story mode and returns true in every case, so the result does not report
    /// success. Order: move the newest current save into the backup location, write the new file,
    /// read it back, and on a failed read copy the backup back and show a popup.
    /// </summary>
    public bool SaveGame()
    {
        if (!GameController.Instance.IsStoryMode)
            return true;

        BinaryFormatter bf = CreateBinaryFormatter();
        String fileName = "Savegame" + (SaveGameSlot + 1) + ".dat";
        String oldPath = Instance.GetSavegameReadPath(fileName);
        String path = GetBackupSavegamePath(fileName);

        try
        {
            if (File.Exists(oldPath))
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // A move, not a copy, so until the new file is written the backup is the only copy
                // of the previous save.
                File.Move(oldPath, path);
            }
        }catch(Exception e)
        {
            Debug.Log("Creating Savegame Backup failed: " + e);
        }

        FileStream file = GetSavegameFile(fileName);
        if(file != null)
        {
            try
            {
                SaveGameData data = new SaveGameData();
                data.CurrentSceneName = GameController.Instance.CurrentSceneName;
                data.GameVersionMajor = GameController.GameVersionMajor;
                data.GameVersionMinor = GameController.GameVersionMinor;
                data.GameVersionPatch = GameController.GameVersionPatch;
                data.GameVersionBuild = GameController.GameVersionBuild;

                // Player and progress state are written into the same SaveGameData after the scene
                // name and version fields. Those version fields are what IsVersionOrOlder compares
                // on load.
                PlayerController.Instance.SaveGame(data);
                GameController.Instance.ProgressManager.SaveGame(data);

                bf.Serialize(file, data);
            }
            catch (Exception e)
            {
                Debug.Log("InitSavegames exception: " + e);
            }
            // The stream must be closed before the read-back below opens the file again.
            file.Close();

            // Verifies the save by deserializing it from the newest copy. LoadSaveGame returns
            // null on any exception, and null is treated as a corrupt write.
            SaveGameData testLoad = SaveGameManager.Instance.LoadSaveGame(SaveGameManager.Instance.GetSavegameReadPath(fileName));
            if (testLoad == null)
            {
                // revert backup
                try
                {
                    // The revert step runs only when a file was opened above. It copies the backup
                    // over the path the save was first read from and leaves the backup in place.
                    if (File.Exists(path))
                    {
                        if (File.Exists(oldPath))
                        {
                            File.Delete(oldPath);
                        }

                        File.Copy(path, oldPath);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Reverting to backup savegame failed: " + e);
                }

                PopupController.Instance.ShowMessage(Utils.LOCA("Saving failed!"), Utils.LOCA("There was a corruption with the savegame. No worries - the savegame was reverted to last autosave. We are greateful for any input on this issue!"), ConfirmFailedSavegame);
            }
        }
        return true;
    }

    /// <summary>
    /// Popup callback: fades to black over 0.5 seconds, switches the game state to scene changing,
    /// and after the same 0.5 seconds returns to the main menu.
    /// </summary>
    void ConfirmFailedSavegame()
    {
        OverlayController.Instance.StartFadeOut(Color.black, 0.5f);
        GameStateManager.Instance.SetState(GameStateManager.GameStates.ChangingScene, 0.0f);
        Timer.StartTimer(gameObject, 0.5f, IngameMenuController.Instance.BaseMenu.GoBackToMainMenu);
    }

    /// <summary>
    /// Serializes the options data as XML into Settings.xml, using UTF-8 without a byte order mark.
    /// Exceptions are logged, not thrown.
    /// </summary>
    public void SaveOptions()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(OptionsSaveGameData));
        try
        {
            FileStream file = GetSavegameFile("Settings.xml");
            if (file != null)
            {
                using (StreamWriter writer = new StreamWriter(file, new UTF8Encoding(false)))
                {
                    serializer.Serialize(writer, GameController.Instance.OptionsManager.OptionsData);
                }
                file.Close();
            }
        }
        catch (Exception e)
        {
            Debug.Log("Saving Options exception: " + e);
        }
    }

    /// <summary>
    /// Saves keyboard maps only, for player 0. The old files Input0.xml through Input8.xml (nine
    /// files, because the loop uses &lt;=) are deleted from the primary location first, so fewer
    /// maps now leave no stale files there. Maps are then written as Input1.xml, Input2.xml and so
    /// on.
    /// </summary>
    public void SaveInputMaps()
    {
        Rewired.PlayerSaveData saveData = Rewired.ReInput.players.GetPlayer(0).GetSaveData(true);

        // Delete old input data files
        const int MAX_CONTROLLERS_PER_PLAYER = 8;
        for (int i = 0; i <= MAX_CONTROLLERS_PER_PLAYER; i++)
        {
            string inputPath = GetSavegamePath("Input" + i + ".xml");
            if (File.Exists(inputPath))
                File.Delete(inputPath);
        }

        int currentIndex = 1;
        // Save maps to file
        foreach (Rewired.ControllerMapSaveData mapData in saveData.AllControllerMapSaveData)
        {
            if (mapData.controllerType != Rewired.ControllerType.Keyboard) continue; // only save keyboard mapping data
            try
            {
                File.WriteAllText(GetSavegamePath("Input" + currentIndex + ".xml"), mapData.map.ToXmlString());
            }catch(Exception)
            {
                // If the primary write throws, the same map goes to the fallback folder. An
                // exception here propagates to the caller.
                File.WriteAllText(GetFalllbackPath("Input" + currentIndex + ".xml"), mapData.map.ToXmlString());
            }
            // The index counts only keyboard maps that were written, so numbering stays
            // consecutive from 1, which LoadInputMaps depends on.
            currentIndex += 1;
        }
    }

    /// <summary>
    /// Reads Input1.xml, Input2.xml and so on until the first index with no file in any location.
    /// Example: with Input1 and Input2 present and no Input3, two maps load. Each index goes
    /// through GetSavegameReadPath separately, so files may come from different folders. With no
    /// files the method returns false and leaves the current maps untouched.
    /// </summary>
    public bool LoadInputMaps()
    {
        // Load input maps
        string inputData = GetSavegameReadPath("Input1.xml");
        List<string> inputSettings = new List<string>();
        int currentIndex = 1;
        while (File.Exists(inputData))
        {
            inputSettings.Add(File.ReadAllText(inputData));
            currentIndex += 1;
            inputData = GetSavegameReadPath("Input" + currentIndex + ".xml");
        }
        if (inputSettings.Count > 0)
        {
            Rewired.Player.ControllerHelper.MapHelper ch = Rewired.ReInput.players.GetPlayer(0).controllers.maps;
            // Existing keyboard maps are cleared first, so the loaded XML replaces them instead of
            // adding to them.
            ch.ClearMaps(Rewired.ControllerType.Keyboard, allMapsInCategory: true); // clear existing to assign ours
            ch.AddMapsFromXml(Rewired.ControllerType.Keyboard, 0, inputSettings); // apply loaded
            return ResolveUnmappedActions(inputSettings);
        }
        return false;
    }

    /// <summary>
    /// Returns true when every action in the input configuration is bound in some keyboard map.
    /// Otherwise it copies the default bindings for the missing actions into the live maps and
    /// returns false. Example: with 2 of the actions unbound it logs "Found 2 unmapped actions."
    /// and tries to add defaults for just those two.
    /// </summary>
    bool ResolveUnmappedActions(List<string> inputSettings)
    {
        
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        var kbMaps = player.controllers.maps.GetMaps(Rewired.ControllerType.Keyboard, 0);

        IList<Rewired.InputAction> actions = Rewired.ReInput.mapping.Actions;
        var resolved = new bool[actions.Count];
        int unresolved = 0;
        for (int i = 0; i != resolved.Length; i++)
        {
            foreach (var kbMap in kbMaps)
            {
                // Every keyboard map is enabled as a side effect of this scan.
                kbMap.enabled = true;
                if (kbMap.ContainsAction(actions[i].name)) resolved[i] = true;
            }
            if (!resolved[i]) unresolved += 1;
        }
        if (unresolved == 0) return true;

        Debug.Log("Found " + unresolved + " unmapped actions.");

        // Each saved XML is parsed again only to learn its category and layout ids. Those ids
        // locate both the default map instance for the keyboard and the player's live map.
        for (int i = 0, iMax = inputSettings.Count; i != iMax; i++)
        {
            var loadedKbMap = Rewired.ControllerMap.CreateFromXml(Rewired.ControllerType.Keyboard, inputSettings[i]);
            if (loadedKbMap == null) continue;

            var mapping = Rewired.ReInput.mapping.GetControllerMapInstance(Rewired.ReInput.controllers.GetController(Rewired.ControllerType.Keyboard, 0),
                loadedKbMap.categoryId,
                loadedKbMap.layoutId);
            if (mapping == null) continue;

            var kbMap = player.controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, loadedKbMap.categoryId, loadedKbMap.layoutId);
            if (kbMap == null) continue;

            foreach (var bind in mapping.AllMaps)
            {
                // The resolved array is indexed by actionId, which relies on action ids matching
                // their positions in the Actions list.
                if (resolved[bind.actionId]) continue;
                // A default binding whose element is already used in the live map is skipped and
                // logged, so user-chosen keys are never overwritten.
                if (kbMap.DoesElementAssignmentConflict(bind))
                {
                    Debug.LogError(bind + " would conflict with the default mapping.");
                    continue;
                }
                var newBind = new Rewired.ElementAssignment(
                    Rewired.ControllerType.Keyboard,
                    bind.elementType,
                    bind.elementIdentifierId,
                    bind.axisRange,
                    bind.keyCode,
                    bind.modifierKeyFlags,
                    bind.actionId,
                    bind.axisContribution,
                    bind.invert);

                kbMap.CreateElementMap(newBind);
                Debug.Log("Created element map for unmapped action " + bind.actionId + ".");
            }
        }

        // Returns false even after new bindings were added, so the caller knows the loaded maps
        // were incomplete.
        return false;
    }

    /// <summary>
    /// Returns true only when Settings.xml exists in the chosen location and deserializes to
    /// OptionsSaveGameData. Then the options data is replaced as a whole. Missing files, parse
    /// errors and wrong types all return false.
    /// </summary>
    public bool LoadOptions()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(OptionsSaveGameData));
        try
        {
            string path = GetSavegameReadPath("Settings.xml");
            if(Directory.Exists(Path.GetDirectoryName(path)) && File.Exists(path))
            {
                using (FileStream file = new FileStream(path, FileMode.Open))
                {
                    OptionsSaveGameData data = (serializer.Deserialize(file)) as OptionsSaveGameData;
                    if (data != null)
                    {
                        GameController.Instance.OptionsManager.OptionsData = data;
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Loading Options exception: " + e);
        }
        return false;
    }

    /// <summary>
    /// Writes to the System subfolder, which GetSavegameFile creates if it is missing.
    /// </summary>
    public void SaveVideoOptions()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(VideoOptionsSaveGameData));
        try
        {
            FileStream file = GetSavegameFile("System/VideoSettings.xml");
            if (file != null)
            {
                using (StreamWriter writer = new StreamWriter(file, new UTF8Encoding(false)))
                {
                    serializer.Serialize(file, GameController.Instance.OptionsManager.VideoOptionsData);
                }
                file.Close();
            }
        }
        catch (Exception e)
        {
            Debug.Log("SaveVideoOptions exception: " + e);
        }
    }

    /// <summary>
    /// Same contract as LoadOptions, for System/VideoSettings.xml and the video options data.
    /// </summary>
    public bool LoadVideoOptions()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(VideoOptionsSaveGameData));
        string path = GetSavegameReadPath("System/VideoSettings.xml");
        try
        {
            if (Directory.Exists(Path.GetDirectoryName(path)) && File.Exists(path))
            {
                using (FileStream file = new FileStream(path, FileMode.Open))
                {
                    VideoOptionsSaveGameData data = (serializer.Deserialize(file)) as VideoOptionsSaveGameData;
                    if (data != null)
                    {
                        GameController.Instance.OptionsManager.VideoOptionsData = data;
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("LoadVideoOptions exception: " + e);
        }
        return false;
    }

    public String GetBackupSavegamePath(string fileName)
    {
        return Instance.GetSavegameReadPath("Backup" + Path.DirectorySeparatorChar + fileName);
    }

    /// <summary>
    /// Primary location: a fixed folder under My Documents, then the platform's unique user id,
    /// then the file name, joined with hard-coded backslashes.
    /// </summary>
    public String GetSavegamePath(string fileName)
    {
        return Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "My Games\\Monster Sanctuary\\" + AbstractPlatform.Instance.GetUniqueID() + "\\"+ fileName);
    }

    /// <summary>
    /// Same subpath as GetSavegamePath without the My Documents root.
    /// </summary>
    public String GetRelativeSavegamePath(string fileName)
    {
        return "My Games\\Monster Sanctuary\\" + AbstractPlatform.Instance.GetUniqueID() + "\\" + fileName; 
    }

    /// <summary>
    /// Fallback location: the persistent data folder plus the same unique id, joined with
    /// Path.Combine.
    /// </summary>
    public String GetFalllbackPath(String fileName)
    {
        return Path.Combine(Path.Combine(Application.persistentDataPath, AbstractPlatform.Instance.GetUniqueID()), fileName);
    }

    /// <summary>
    /// The older location without the per-user id. DetectAndMoveLegacySaves lists it with an empty
    /// file name.
    /// </summary>
    public String GetBaseSavegamePath(String fileName)
    {
        return Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "My Games\\Monster Sanctuary\\" + fileName);
    }

    /// <summary>
    /// Takes a full path, not a bare name. It returns null instead of throwing when the file is
    /// missing, unreadable or not a SaveGameData.
    /// </summary>
    public SaveGameData LoadSaveGame(String fileName)
    {
        BinaryFormatter bf = Instance.CreateBinaryFormatter();
        try
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open))
            {
                return (SaveGameData)bf.Deserialize(file);
            }
        }
        catch (Exception e)
        {
            Debug.Log("InitSavegames exception: " + e);
        }
        return null;
    }

    public void LoadSaveGame(SaveGameData saveData, int saveGameSlot)
    {
        CurrentlyLoadedData = saveData;
        GameController.Instance.IsStoryMode = true;

        GameController.Instance.ClearPlayerData(addDefaultValues: false);
        SaveGameSlot = saveGameSlot;
        GameController.Instance.ChangeType = GameController.SceneChangeType.LoadGame;

        // ProgressManager flags read below, such as MinitaurChampionDefeated, are only valid after
        // this call.
        ProgressManager.Instance.LoadGame(saveData);
        PlayerController.Instance.LoadGame(saveData);
        UIController.Instance.Minimap.ResetPlayerPosition();

        GameController.Instance.CurrentSceneName = saveData.CurrentSceneName;


        UnityEngine.SceneManagement.SceneManager.LoadScene(GameController.Instance.CurrentSceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);

        ProgressManager.Instance.SetBool("FinishedIntro", true);
        if (ProgressManager.Instance.GetBool("MinitaurChampionDefeated"))
        {
            ProgressManager.Instance.SetBool("enableMonsterJournal", true);
        }

        SetupEncounterLevels();

        // A nonzero WestCatacombWall5 is reset to 0 unless both UWWC1SlidingGate and
        // UnderworldJuliaEvent are set.
        if(ProgressManager.Instance.GetInt("WestCatacombWall5") > 0)
        {
            if (!ProgressManager.Instance.GetBool("UWWC1SlidingGate") || !ProgressManager.Instance.GetBool("UnderworldJuliaEvent"))
            {
                ProgressManager.Instance.SetInt("WestCatacombWall5", 0);
            }
        }

        // If any champion score carries this id, GoblinKingDefeated is set and the scan stops.
        foreach (ChampionScore champion in ProgressManager.Instance.ChampionScores)
        {
            if (champion.ChampionId == 554)
            {
                ProgressManager.Instance.SetBool("GoblinKingDefeated", true);
                break;
            }
        }

        // Runs backward because RemoveItem can shrink the list. Each matching badge stack is
        // replaced by the same quantity of the replacement badge.
        for (int i = PlayerController.Instance.Inventory.Consumables.Count - 1; i >= 0; i--)
        {
            if (Prefabs.Instance.LevelBadgesToBeReplaced.Contains(PlayerController.Instance.Inventory.Consumables[i].Item.gameObject))
            {
                int count = PlayerController.Instance.Inventory.Consumables[i].Quantity;
                
                PlayerController.Instance.Inventory.RemoveItem(PlayerController.Instance.Inventory.Consumables[i].Item, count);
 
                PlayerController.Instance.Inventory.AddItem(Prefabs.Instance.LevelBadgeToReplaceWith.GetComponent<BaseItem>(), count);
            }
        }

        foreach (MonsterData data in ProgressManager.Instance.MonsterDatabase)
        {
            // Matches are replaced in place, so the list keeps its length and order.
            for(int i = data.ReceivedItems.Count-1;i>=0;i--)
            {
                if (Prefabs.Instance.LevelBadgesToBeReplaced.Contains(data.ReceivedItems[i].gameObject))
                {
                    data.ReceivedItems[i] = Prefabs.Instance.LevelBadgeToReplaceWith.GetComponent<BaseItem>();
                }
            }
        }

        for (int i = 0; i < ProgressManager.Instance.ChampionScores.Count; i++)
        {
            // Fills missing points from the score. Example: Score 3 with Points 0 becomes 6000.
            // The changed element is stored back into the list so the change is kept.
            if(ProgressManager.Instance.ChampionScores[i].Points == 0)
            {
                ChampionScore champion = ProgressManager.Instance.ChampionScores[i];
                champion.Points = champion.Score * 2000;
                ProgressManager.Instance.ChampionScores[i] = champion;
            }
        }

        // save is before the release - grant achievements
        if (IsVersionOrOlder(saveData, 0, 8, 2, 0))
        {
            GrantAchievementsForOldSaves();
        }

        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 8, 0, 0) && ProgressManager.Instance.GetBool("GoblinKingDefeated"))
        {
            ProgressManager.Instance.SetBool("AWS1RotatingGate1", true);
        }

        // update audio settings if game was updated from older version of the game 
        if (IsVersionOrOlder(saveData, 0, 7, 2, 0)
            && OptionsManager.Instance.OptionsData.VolumeSFX == 0.4
            && OptionsManager.Instance.OptionsData.VolumeBGM == 0.75)
        {
            OptionsManager.Instance.InitDefaultsAudio();
        }

        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 4, 0, 19))
        {
            // The name is read from the reference monster found by ID, not from the party member,
            // so a renamed Ninki Nanka still counts.
            foreach(Monster monster in PlayerController.Instance.Monsters.Active)
            {
                if ((GameController.Instance.WorldData.GetReferenceable(monster.ID)).GetComponent<Monster>().Name == "Ninki Nanka")
                {
                    ProgressManager.Instance.SetBool("EvolvedNinkiNanka", true);
                }
            }
            foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
            {
                if ((GameController.Instance.WorldData.GetReferenceable(monster.ID)).GetComponent<Monster>().Name == "Ninki Nanka")
                {
                    ProgressManager.Instance.SetBool("EvolvedNinkiNanka", true);
                }
            }
        }

        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 4, 0, 13))
        {
            ProgressManager.Instance.RecentEncounters.Clear();
        }

        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 4, 0, 2))
        {
            foreach (Monster monster in PlayerController.Instance.Monsters.Active)
            {
                // Sets CustomName for every party monster, active and inactive.
                DeterminMonsterCustomName(monster);
            }
            foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
            {
                DeterminMonsterCustomName(monster);
            }
        }

        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 2, 3, 0))
        {
            ProgressManager.Instance.SetBool("TriggerOnce491", true);
            ProgressManager.Instance.SetBool("StartFamiliarChoice", true);
            ProgressManager.Instance.SetBool("FamiliarChoiceCompleted", true);
        }
        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 0, 1, 0))
        {
            FillChampionScores();
        }
        // update progress if game was updated from older version of the game
        if (IsVersionOrOlder(saveData, 0, 0, 5, 0) && ProgressManager.Instance.MonsterArmy.Count > 10)
        {
            // Trims the army to its first 10 entries. Example: 13 entries lose the last 3.
            ProgressManager.Instance.MonsterArmy.RemoveRange(10, ProgressManager.Instance.MonsterArmy.Count - 10);
        }
        CurrentlyLoadedData = null;
    }

    /// <summary>
    /// CustomName becomes true when the monster's name differs from the name of the reference
    /// monster with the same ID.
    /// </summary>
    protected void DeterminMonsterCustomName(Monster monster)
    {
        monster.CustomName = (monster.Name != GameController.Instance.WorldData.GetReferenceable(monster.ID).GetComponent<Monster>().Name);
    }

    /// <summary>
    /// Resets spawn level to 6 and spawn experience to 0 before each minimap entry recomputes its
    /// encounter level, so entries compute from that base.
    /// </summary>
    protected void SetupEncounterLevels()
    {
        PlayerController.Instance.CurrentSpawnLevel = 6;
        PlayerController.Instance.CurrentSpawnExp = 0;
        foreach (MinimapEntry entry in PlayerController.Instance.Minimap.Entries)
        {
            entry.DetermineEncounterLevel();
        }
    }

    /// <summary>
    /// Clears the monster database, then records champion kills from progress flags.
    /// MinitaurChampion records both Minitaur and Monk and sets MinitaurChampionDefeated.
    /// VisitedOldBuran records MechGolem.
    /// </summary>
    public void FillChampionScores()
    {
        ProgressManager.Instance.MonsterDatabase.Clear();
        if (ProgressManager.Instance.GetBool("MinitaurChampion"))
        {
            ProgressManager.Instance.ChampionKilled(Minitaur, 1, 2000);
            ProgressManager.Instance.ChampionKilled(Monk, 1, 2000);
            ProgressManager.Instance.SetBool("MinitaurChampionDefeated", true);
        }
        if (ProgressManager.Instance.GetBool("VisitedOldBuran"))
        {
            ProgressManager.Instance.ChampionKilled(MechGolem, 1, 2000);
        }
    }

    /// <summary>
    /// Finds the files in the base folder and moves the .dat and .xml ones into the per-user
    /// folder. A file is skipped if a file with the same name is already at the target. Any
    /// exception, including a missing base folder, is logged and ends the move.
    /// </summary>
    void DetectAndMoveLegacySaves()
    {
        try
        {
            String[] filesPath = Directory.GetFiles(GetBaseSavegamePath("")); // base save game path
            Debug.Log("Move Legacy Saves - files detected: " + filesPath.Length);
            if (filesPath.Length == 0)
                return;

            string newSaveDir = GetSavegamePath("");
            if (!Directory.Exists(newSaveDir))
            {
                Directory.CreateDirectory(newSaveDir);
            }

            for (int i = 0; i != filesPath.Length; i++)
            {
                // The file name is taken after the last backslash in the listed path.
                String filename = filesPath[i].Substring(filesPath[i].LastIndexOf('\\') + 1);
                Debug.Log("Move Legacy save: " + filename + " from " + filesPath[i] + " -> " + GetSavegamePath(filename));
                // we don't want to perform massive C:\*.* move on user's windows instance 
                if (filename.EndsWith(".xml") || filename.EndsWith(".dat"))
                {
                    if (!File.Exists(GetSavegamePath(filename)))
                    {
                        File.Move(filesPath[i], GetSavegamePath(filename));
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Move Legacy Saves Exception: " + e);
        }
    }

    /// <summary>
    /// Unlocks achievements for each achievement-linked progress flag that is set. It also triggers
    /// the hatch, shift, evolve and army-growth checks and unlocks a few achievements based on
    /// current inventory and progress.
    /// </summary>
    private void GrantAchievementsForOldSaves()
    {
        var progressMan = ProgressManager.Instance;
        var achievMan = AchievementsManager.Instance;

        var monsterMan = PlayerController.Instance.Monsters;
        var itemMan = PlayerController.Instance.Inventory;

        var achievFlags = AchievementsData.CopyFlagsWithAchievement();
        for (int i = 0; i != achievFlags.Length; i++)
        {
            if (progressMan.GetBool(achievFlags[i]))
            {
                achievMan.UnlockAchievement(AchievementsData.GetAchievementForFlag(achievFlags[i]));
            }
        }

        if (monsterMan.HasHatchedAnyMonsters())
        {
            achievMan.OnMonsterHatched();
        }
        if (monsterMan.HasAnyShiftedMonsters())
        {
            achievMan.OnMonsterShifted();
        }
        if (monsterMan.HasAnyEvolvedMonsters())
        {
            achievMan.OnMonsterEvolved();
        }

        var tanuki = Prefabs.Instance.Tanuki.GetComponent<Monster>();
        // Either a hatched Tanuki or a held TanukiEgg is enough.
        if (monsterMan.HasHatchedMonster(tanuki) || itemMan.HasEgg("TanukiEgg"))
        {
            achievMan.UnlockAchievement(AchievementID.ReceiveTanukiEgg);
        }

        if (progressMan.CountPerfectChampionScores() > 0)
        {
            achievMan.UnlockAchievement(AchievementID.FiveStarBattle);
        }
        if (progressMan.MonsterArmyRewardsClaimed > 0)
        {
            achievMan.UnlockAchievement(AchievementID.ReceiveMonsterArmyReward);
        }

        achievMan.OnMonsterArmyGrown();
    }

    /// <summary>
    /// Stores the count of fully explored maps in MapRegionsFullyExplored before
    /// CheckExploredMapsForAchievement runs, so that check sees the current count.
    /// </summary>
    private void GrantAchievementsForPreLaunchSaves()
    {
        var progressMan = ProgressManager.Instance;
        var achievMan = AchievementsManager.Instance;

        achievMan.OnKeeperRankChanged();
        achievMan.CheckPerfectedChampionsForAchievement();
        achievMan.CheckHatchedMonsterTypesForAchievement();

        int exploredMaps = PlayerController.Instance.Minimap.CountAllExploredMaps();
        progressMan.SetInt("MapRegionsFullyExplored", exploredMaps);
        achievMan.CheckExploredMapsForAchievement();
    }

    public bool IsVersionOrOlder(SaveGameData data,int major, int minor, int patch, int build)
    {
        if (data.GameVersionMajor > major)
            return false;
        if (data.GameVersionMajor == major)
        {
            if (data.GameVersionMinor > minor)
                return false;
            if (data.GameVersionMinor == minor)
            { 
                if (data.GameVersionPatch > patch)
                    return false;
                if (data.GameVersionPatch == patch)
                {
                    if (data.GameVersionBuild > build)
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a new formatter on every call. Each item and monster type is registered one by one
    /// with the Referenceable surrogate, and MapData, BaseItem and Referenceable with the MapData
    /// surrogate. Both surrogates receive GameController's WorldData, so it must be set before
    /// saving or loading. A custom binder handles type resolution.
    /// </summary>
    public BinaryFormatter CreateBinaryFormatter()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector3SerializationSurrogate vector3SS = new Vector3SerializationSurrogate();
        Vector2SerializationSurrogate vector2SS = new Vector2SerializationSurrogate();
        ReferenceableSerializationSurrogate referenceableSS = new ReferenceableSerializationSurrogate();
        MapDataSerializationSurrogate mapDataSS = new MapDataSerializationSurrogate();
        referenceableSS.WorldData = GameController.Instance.WorldData;
        mapDataSS.WorldData = GameController.Instance.WorldData;
        surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), vector3SS);
        surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), vector2SS);
        surrogateSelector.AddSurrogate(typeof(CombatConsumable), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Equipment), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentAddBuff), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentShield), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentCharge), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentHeal), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentImproveDebuffs), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentDebuffOnHit), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentDamageHit), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(EquipmentBuffStacks), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(KeyItem), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Consumable), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Egg), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(UniqueItem), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(CraftMaterial), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Food), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(SkillResetter), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(LootBox), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(CraftBox), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(CrystalShard), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Catalyst), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(SkillPotion), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(LevelBadge), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(ShiftStone), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(MonsterBell), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(Monster), new StreamingContext(StreamingContextStates.All), referenceableSS);
        surrogateSelector.AddSurrogate(typeof(MapData), new StreamingContext(StreamingContextStates.All), mapDataSS);
        surrogateSelector.AddSurrogate(typeof(BaseItem), new StreamingContext(StreamingContextStates.All), mapDataSS);
        surrogateSelector.AddSurrogate(typeof(Referenceable), new StreamingContext(StreamingContextStates.All), mapDataSS);
        formatter.SurrogateSelector = surrogateSelector;
        formatter.Binder = new SaveGameSerializationBinder();

        return formatter;
    }
}
