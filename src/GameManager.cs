using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

/// <summary>
/// The game manager is a singleton that contains all main
/// game state from settings, campaign state and scene loading.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// We array the spawn maps based on the brush that they need.
    /// This is shown in the editor.
    /// </summary>
    [Serializable]
    public struct BrushAssignment
    {
        /// <summary>
        /// The brush for which this assignment applies.
        /// </summary>
        public SpawnMapBrush Brush;

        /// <summary>
        /// The unit that the brush levies.
        /// </summary>
        public SpawnableUnit Unit;
    }

    /// <summary>
    /// We apply the max number of campaign levels here. This
    /// applies to both the campaign and the narrative branch.
    /// </summary>
    public const int CampaignLevelCount = 5;

    /// <summary>
    /// The default name of the save game.
    /// </summary>
    public static string DefaultSaveGame = "Sandbox";

    /// <summary>
    /// Creates the game manager object.
    /// </summary>
    /// <returns>The game manager object.</returns>
    public static GameObject CreateGameManager()
    {
        GameObject result = new GameObject();
        result.name = "GameManager";

        GameManager manager = result.AddComponent<GameManager>();

        List<BrushAssignment> brushes = new List<BrushAssignment>();
        // The array starts empty, so a manager created at runtime registers no spawnable units and
        // gives the editors no brushes until one is assigned.
        manager.Brushes = brushes.ToArray();

        return result;
    }

    /// <summary>
    /// Since this is a manager we can do a singleton form.
    /// </summary>
    private static GameObject _Instance = null;

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static GameObject InstanceObject
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed object as null, so a stale
            // reference is looked up again.
            if (_Instance == null)
            {
                // The lookup is by name, so an object named "GameManager" placed in a scene is
                // reused instead of creating a second one.
                _Instance = GameObject.Find("GameManager");
                if (_Instance == null)
                {
                    _Instance = CreateGameManager();
                }
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            // Each access repeats GetComponent, so callers that use Instance often in a frame may
            // want to keep the result.
            return InstanceObject.GetComponent<GameManager>();
        }
    }

    /// <summary>
    /// This is actually set from within this class.
    /// </summary>
    private bool _IsAdmin = false;

    /// <summary>
    /// Tells you the the admin is activated.
    /// </summary>
    public bool IsAdmin
    {
        get
        {
            return _IsAdmin;
        }
        private set
        {
            _IsAdmin = value;
        }
    }

    /// <summary>
    /// Turns on admin privileges.
    /// </summary>
    public void ActivateAdmin()
    {
        IsAdmin = true;
    }

    /// <summary>
    /// The current play state that the game is in.
    /// </summary>
    public PlayState PlayState;

    /// <summary>
    /// The current scene state.
    /// </summary>
    public SceneState SceneState;

    /// <summary>
    /// The campaign state for the narrative showing
    /// which stage we're currently on.
    /// </summary>
    public CampaignState CampaignState;

    /// <summary>
    /// The map object for the red sandbox editor.
    /// You can edit and contains the editor.
    /// </summary>
    public GameObject RedSandboxMapObject;

    /// <summary>
    /// The map object for the blue sandbox editor.
    /// You can edit and contains the editor.
    /// </summary>
    public GameObject BlueSandboxMapObject;

    /// <summary>
    /// The map object for the red campaign editor.
    /// You can edit and contains the editor.
    /// </summary>
    public GameObject RedCampaignMapObject;

    /// <summary>
    /// The map object for the blue campaign editor.
    /// You can edit and contains the editor.
    /// </summary>
    public GameObject BlueCampaignMapObject;

    /// <summary>
    /// This is the map configuration used for the campaign.
    /// It's a dictionary where the key is the level number
    /// and the object is the map name with the unit and money
    /// limits that are defined by the level.
    /// </summary>
    private Dictionary<CampaignLevel, LevelConfiguration> CampaignConfig;

    /// <summary>
    /// We apply the music into a queue that is applied
    /// only after the next scene loads automatically.
    /// </summary>
    private MusicTheme PendingMusicTheme;

    /// <summary>
    /// We encode a brush assignment for each spawn brush.
    /// This helps them be debuggable and supports multiple
    /// instances of the same brush.
    /// </summary>
    public BrushAssignment[] Brushes;

    /// <summary>
    /// Indicates that the game manager should go to the sandbox
    /// as soon as it is initialized.
    /// </summary>
    public bool GoToSandboxOnInit = true;

    /// <summary>
    /// Indicates which main game scene is used for sandbox games.
    /// </summary>
    public string SandboxMainGameScene = "MainGame";

    /// <summary>
    /// Backing field for SandboxPlayCount.
    /// </summary>
    private int _SandboxPlayCount = 1;

    /// <summary>
    /// Indicates that the stats screen is shown after a game play.
    /// </summary>
    public bool ShowStatsScreen = true;

    /// <summary>
    /// Indicates which sandbox play is currently running.
    /// </summary>
    public int CurrentSandboxPlay { get; private set; }

    /// <summary>
    /// Indicates how many plays of the sandbox to do.
    /// </summary>
    public int SandboxPlayCount
    {
        get
        {
            return _SandboxPlayCount;
        }
        private set
        {
            _SandboxPlayCount = value;
        }
    }

    /// <summary>
    /// Backing field for SandboxSuperSpeed.
    /// </summary>
    private bool _SandboxSuperSpeed = false;

    /// <summary>
    /// Indicates that sandbox mode will go in super speed.
    /// This means maximum framerate to run through lots of
    /// plays automatically.
    /// </summary>
    public bool SandboxSuperSpeed
    {
        get
        {
            return _SandboxSuperSpeed;
        }
        private set
        {
            _SandboxSuperSpeed = value;
        }
    }

    /// <summary>
    /// Some of the stats that are collected per game play.
    /// This helps to configure AI.
    /// </summary>
    public List<GamePlayStats> CurrentGamePlayStats;

    /// <summary>
    /// This initializes the game manager.
    /// </summary>
    public void InitGame()
    {
        // The active scene decides the starting state, so a scene that is opened directly in the
        // editor still starts with a matching state.
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "Init")
        {
            if (GoToSandboxOnInit)
            {
                GoToSandbox();
            }
            else
            {
                StartCoroutine(GoToMainMenuDelay(3.0f));
            }
        }
        else if (sceneName == "Sandbox")
        {
            SceneState = SceneState.InEditor;
            PlayState = PlayState.Sandbox;
        }
        else if (sceneName.StartsWith("MainGame", StringComparison.Ordinal))
        {
            SceneState = SceneState.InGamePlay;
            PlayState = PlayState.Sandbox;
            // The play counter starts at one here because GoToGamePlay, which normally sets it, is
            // skipped when a battle scene is opened directly.
            CurrentSandboxPlay = 1;
        }
        else if (sceneName == "MainMenu")
        {
            SceneState = SceneState.MainMenu;
        }
        else if (sceneName == "CampaignMenu")
        {
            SceneState = SceneState.CampaignMenu;
        }
        else if (sceneName == "OptionsMenu")
        {
            SceneState = SceneState.Options;
        }
        else if (sceneName == "CampaignEditor")
        {
            SceneState = SceneState.InEditor;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "GamePlayStats")
        {
            SceneState = SceneState.Stats;
            PlayState = PlayState.Sandbox;
        }
    }

    /// <summary>
    /// The default save game.
    /// </summary>
    public string SandboxSaveGame = DefaultSaveGame;

    /// <summary>
    /// Used to show the main menu after a splash
    /// screen. We started using coroutines here
    /// since that seems to be the common way.
    /// </summary>
    /// <param name="delay">The delay to wait.</param>
    /// <returns>The enumeration for the coroutine.</returns>
    public IEnumerator GoToMainMenuDelay(float delay)
    {
        // Realtime wait, so the splash delay still runs when Time.timeScale has been changed.
        yield return new WaitForSecondsRealtime(delay);
        GoToMainMenu();
    }

    /// <summary>
    /// Goes to the main menu.
    /// </summary>
    public void GoToMainMenu()
    {
        // Every navigation method returns early while a load is pending, so a second click cannot
        // start an overlapping scene load.
        if (SceneLoading)
        {
            return;
        }

        SceneState = SceneState.MainMenu;
        ChangeScene("MainMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Goes to the sandbox map maker screen.
    /// </summary>
    public void GoToSandbox()
    {
        if (SceneLoading)
        {
            return;
        }

        // Going back to the sandbox resets the repeat count to one, so a count chosen earlier does
        // not carry over.
        SandboxPlayCount = 1;
        SceneState = SceneState.InEditor;
        PlayState = PlayState.Sandbox;
        ChangeScene("Sandbox", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Starts all over with a new campaign.
    /// </summary>
    public void CampaignStartOver()
    {
        CampaignState = new CampaignState();
        CampaignState.MaxLevel = 1;
        CampaignState.Team = GameTeam.TeamBlue;

        // Overwrites the saved progress at once, so resetting the campaign cannot be undone.
        SaveManager.Instance.SaveProgress(Application.dataPath + "/Progress",
            new ProgressSave(CampaignState));
    }

    /// <summary>
    /// Closes the stats screen and goes back to either
    /// the campaign editor or campaign menu, or the
    /// sandbox editor in order to continue easily.
    /// </summary>
    public void CloseStats()
    {
        if (SceneLoading)
        {
            return;
        }

        if (PlayState == PlayState.Sandbox)
        {
            GoToSandbox();
        }
        else
        {
            // Throws if no stats were gathered, so this relies on at least one play having ended
            // before the stats screen closes.
            if (CurrentGamePlayStats.Last().Winner ==
                CampaignState.Team)
            {
                // After a win on the last level the player goes to the main menu, since there is
                // no further level to choose.
                if (CampaignState.CurrentLevel ==
                    GameManager.CampaignLevelCount)
                {
                    GoToMainMenu();
                }
                else
                {
                    GoToCampaignMenu();
                }
            }
            else
            {
                GoToCampaignEditor();
            }
        }
    }

    /// <summary>
    /// Indicates if the level is unlocked.
    /// </summary>
    /// <param name="level">The map level.</param>
    /// <returns>True if the level was unlocked.</returns>
    public bool LevelUnlocked(int level)
    {
        // Levels are numbered from 1 to CampaignLevelCount, so 0, negative and too-high values are
        // all reported as locked.
        if (level < 1 || level > CampaignLevelCount)
        {
            return false;
        }

        if (CampaignState == null)
        {
            return false;
        }

        if (CampaignState.MaxLevel < level)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Goes to the campaign level menu as long as you
    /// aren't currently on it. Clears the play count
    /// for the editor that comes after it.
    /// </summary>
    public void GoToCampaignMenu()
    {
        if (SceneLoading)
        {
            return;
        }

        SandboxPlayCount = 1;
        SceneState = SceneState.CampaignMenu;
        PlayState = PlayState.Campaign;
        ChangeScene("CampaignMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Goes to the options menu.
    /// </summary>
    public void GoToOptions()
    {
        if (SceneLoading)
        {
            return;
        }

        SceneState = SceneState.Options;
        ChangeScene("OptionsMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Goes to the map editor for the campaign after
    /// it loads the campaign based on the level.
    /// </summary>
    /// <param name="level"></param>
    public void GoToCampaignLevel(int level)
    {
        if (SceneLoading)
        {
            return;
        }

        // CurrentLevel is set before the lookup because both the config key and DoGamePlay read
        // it.
        CampaignState.CurrentLevel = level;

        // The key pairs the team with the level, and only blue levels are registered in Awake, so
        // a red campaign throws KeyNotFoundException here.
        LevelConfiguration config =
            CampaignConfig[new CampaignLevel(CampaignState.Team.Value,
                CampaignState.CurrentLevel)];
        // The maps are loaded into the editors before the limits are set, and the limits apply
        // only to the player's team editor.
        LoadCampaign(config.SaveName);

        if (CampaignState.Team == GameTeam.TeamBlue)
        {
            BlueCampaignMapEditor.MoneyLimit = config.MoneyLimit;
            BlueCampaignMapEditor.UnitLimit = config.UnitLimit;
        }
        else
        {
            RedCampaignMapEditor.MoneyLimit = config.MoneyLimit;
            RedCampaignMapEditor.UnitLimit = config.UnitLimit;
        }

        GoToCampaignEditor();
    }

    /// <summary>
    /// Goes to the campaign editor as long as you aren't
    /// already there.
    /// </summary>
    public void GoToCampaignEditor()
    {
        if (SceneLoading)
        {
            return;
        }

        SceneState = SceneState.InEditor;
        PlayState = PlayState.Campaign;
        ChangeScene("CampaignEditor", MusicTheme.MainMenu);
    }

    /// <summary>
    /// This is similar to the SceneState but the game had to be
    /// able to indicate when a scene is loading in case new data
    /// is needed while the scene is being loaded.
    /// </summary>
    public bool SceneLoading { get; private set; }

    /// <summary>
    /// A read-only helper that indicates if we are in the
    /// Init screen, which means the splash screen.
    /// </summary>
    public bool SplashScreen { get; private set; }

    /// <summary>
    /// Tells you if both teams have at least one unit on the map.
    /// </summary>
    public bool IsReadyToPlay
    {
        get
        {
            // Reads the campaign or sandbox editors according to PlayState, so PlayState has to be
            // set before this is checked.
            return CurrentBlueMapEditor.UnitCount > 0 &&
                CurrentRedMapEditor.UnitCount > 0;
        }
    }

    /// <summary>
    /// Goes to the game play scene as long as
    /// it isn't already playing with a 1 second
    /// delay to show the scene in progress.
    /// </summary>
    public void GoToGamePlay()
    {
        Debug.Log("GoToGamePlay");
        if (SceneLoading)
        {
            return;
        }

        // SplashScreen marks the one-second wait before the battle and is cleared again in
        // OnSceneLoaded.
        SplashScreen = true;

        // Starts a new series of repeated plays, so stats from earlier series are dropped.
        CurrentSandboxPlay = 1;
        CurrentGamePlayStats = new List<GamePlayStats>();

        StartCoroutine(DoGamePlayDelay());
    }

    /// <summary>
    /// Continues the gameplay again.
    /// </summary>
    public void ContinueGamePlay()
    {
        if (SceneLoading)
        {
            return;
        }

        // This skips the one-second delay and the music stop, so repeated sandbox plays follow
        // each other at once.
        CurrentSandboxPlay += 1;
        DoGamePlay();
    }

    /// <summary>
    /// This does the game play after a delay
    /// which waits for one second.
    /// </summary>
    /// <returns>The enumeration for the delay with a wait.</returns>
    private IEnumerator DoGamePlayDelay()
    {
        // SceneLoading is set here rather than in ChangeScene so that navigation is blocked during
        // the wait as well.
        SceneLoading = true;
        AudioManager.Instance.PlayNoMusic();
        yield return new WaitForSecondsRealtime(1.0f);
        DoGamePlay();
    }

    /// <summary>
    /// Used to change scene of any type.
    /// </summary>
    /// <param name="sceneName">The scene name.</param>
    /// <param name="musicTheme">The music theme to play once loaded.</param>
    private void ChangeScene(string sceneName, MusicTheme musicTheme)
    {
        // Stays true until OnSceneLoaded fires, and that handler returns early for "Init", so
        // loading "Init" this way would leave navigation blocked.
        SceneLoading = true;
        // The theme is held until OnSceneLoaded, so the music changes only after the new scene has
        // arrived.
        PendingMusicTheme = musicTheme;
        Debug.Log("Scene loading: " + sceneName);
        SceneManager.LoadSceneAsync(sceneName);
    }

    /// <summary>
    /// Event handler for when a scene is loaded and relays on
    /// Unity to work.
    /// </summary>
    /// <param name="scene">The scene that was loaded.</param>
    /// <param name="mode">unuised.</param>
    private void OnSceneLoaded(Scene scene,
        LoadSceneMode mode)
    {
        // The Init scene is skipped so that loading the splash does not clear state or start
        // music.
        if (scene.name == "Init")
        {
            return;
        }

        AudioManager.Instance.PlayMusicTheme(PendingMusicTheme);
        PendingMusicTheme = MusicTheme.NoMusic;
        // These flags are cleared only after a load finishes, so a load that never finishes keeps
        // every navigation method disabled.
        SceneLoading = false;
        SplashScreen = false;
    }

    /// <summary>
    /// Indicates which main game scene is used for the sandbox game play.
    /// This is useful for the interface with the server to test
    /// something else.
    /// </summary>
    /// <param name="map">The map name.</param>
    public void SwitchMainGameScene(string map)
    {
        SandboxMainGameScene = map;
    }

    /// <summary>
    /// Kicks off the actual game play out of the delay scene
    /// that is shown.
    /// </summary>
    private void DoGamePlay()
    {
        SceneState = SceneState.InGamePlay;

        // Campaign battles use the scene set for the team and level, while sandbox battles use
        // SandboxMainGameScene.
        if (PlayState == PlayState.Campaign)
        {
            // Get the campaign level level scene based on the team and level.

            LevelConfiguration config =
                 CampaignConfig[new CampaignLevel(CampaignState.Team.Value,
                 CampaignState.CurrentLevel)];
            ChangeScene(config.SceneName, MusicTheme.Battle);
        }
        else
        {
            ChangeScene(SandboxMainGameScene, MusicTheme.Battle);
        }
    }

    /// <summary>
    /// Goes to the game play stats, makes sense to
    /// go ahead and check it when the game is played.
    /// </summary>
    public void GoToGamePlayStats()
    {
        if (SceneLoading)
        {
            return;
        }

        SceneState = SceneState.Stats;
        ChangeScene("GamePlayStats", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Quits the app.
    /// </summary>
    public void QuitApp()
    {
        Debug.Log("Application quitting now!");
        Application.Quit();
    }

    /// <summary>
    /// Goes to the previous screen appropriately from the
    /// current state.
    /// </summary>
    public void GoBack()
    {
        // Main menu is the root screen, so going back from it quits the application.
        if (SceneState == SceneState.MainMenu)
        {
            QuitApp();
        }
        else if (SceneState == SceneState.CampaignMenu)
        {
            GoToMainMenu();
        }
        else if (SceneState == SceneState.InEditor)
        {
            if (PlayState == PlayState.Campaign)
            {
                GoToCampaignMenu();
            }
            else
            {
                GoToMainMenu();
            }
        }
        else if (SceneState == SceneState.Stats)
        {
            if (PlayState == PlayState.Campaign)
            {
                GoToCampaignMenu();
            }
            else
            {
                GoToSandbox();
            }
        }
        else if (SceneState == SceneState.Options)
        {
            GoToMainMenu();
        }
        else
        {
            if (PlayState == PlayState.Sandbox)
            {
                GoToSandbox();
            }
            else
            {
                GoToCampaignEditor();
            }
        }
    }

    /// <summary>
    /// Sets up how many sandbox game plays.
    /// </summary>
    /// <param name="playCount">The new play count.</param>
    public void SetupSandboxPlayCount(int playCount)
    {
        SandboxPlayCount = playCount;
    }

    /// <summary>
    /// Sets up super speed sandbox plays.
    /// </summary>
    /// <param name="superSpeed">The new super speed value.</param>
    public void SetupSandboxSuperSpeed(bool superSpeed)
    {
        SandboxSuperSpeed = superSpeed;
    }

    /// <summary>
    /// Returns the last game play stats like from
    /// the last run game.
    /// </summary>
    public GamePlayStats LastGamePlayStats
    {
        get
        {
            // Returns null instead of throwing when nothing has been played yet.
            if (CurrentGamePlayStats.Count == 0)
            {
                return null;
            }
            return CurrentGamePlayStats.Last();
        }
    }

    private void GatherGamePlayStats(GamePlayStats stats)
    {
        CurrentGamePlayStats.Add(stats);
    }

    /// <summary>
    /// Called after a game play ends to make decisions
    /// about what to do next.
    /// </summary>
    /// <param name="stats">The stats about the play.</param>
    public void GamePlayEnded(GamePlayStats stats)
    {
        // The stats are stored first, so both the stats screen and CloseStats can read this play's
        // result.
        GatherGamePlayStats(stats);

        // Check if we should play another sandbox game.
        if (CurrentSandboxPlay < SandboxPlayCount)
        {
            ContinueGamePlay();
            return;
        }

        if (PlayState == PlayState.Sandbox)
        {
            if (ShowStatsScreen)
            {
                GoToGamePlayStats();
            }
            else
            {
                GoToSandbox();
            }
        }
        else
        {
            // A draw (no winner) counts as a loss and sends the player back to the editor.
            if (!stats.Winner.HasValue ||
                stats.Winner.Value != CampaignState.Team.Value)
            {
                if (ShowStatsScreen)
                {
                    GoToGamePlayStats();
                }
                else
                {
                    GoToCampaignEditor();
                }
            }
            else
            {
                // A replayed earlier level is won, so nothing new is unlocked.
                if (CampaignState.CurrentLevel < CampaignState.MaxLevel)
                {
                    if (ShowStatsScreen)
                    {
                        GoToGamePlayStats();
                    }
                    else
                    {
                        GoToCampaignMenu();
                    }
                }
                else if (CampaignState.MaxLevel < CampaignLevelCount &&
                    CampaignState.CurrentLevel == CampaignState.MaxLevel)
                {
                    CampaignState.MaxLevel += 1;
                    SaveManager.Instance.SaveProgress(Application.dataPath + "/Progress",
                        new ProgressSave(CampaignState));

                    if (ShowStatsScreen)
                    {
                        GoToGamePlayStats();
                    }
                    else
                    {
                        GoToCampaignMenu();
                    }
                }
                else
                {
                    if (ShowStatsScreen)
                    {
                        GoToGamePlayStats();
                    }
                    else
                    {
                        GoToMainMenu();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up the name of the saved game.
    /// </summary>
    /// <param name="name">The name of the saved game.</param>
    public void SetupSaveGame(string name)
    {
        SandboxSaveGame = name;
    }

    /// <summary>
    /// Saves the sandbox to disk.
    /// </summary>
    public void SaveSandbox()
    {
        SaveSandboxWithName(SandboxSaveGame);
    }

    /// <summary>
    /// Saves the sandbox info to disk with a specific
    /// name.
    /// </summary>
    /// <param name="name">The name of the save game.</param>
    public void SaveSandboxWithName(string name)
    {
        SaveManager manager = SaveManager.Instance;

        // An empty name falls back to "Sandbox", so that file is used. A null name throws here.
        if (name.Length == 0)
        {
            name = DefaultSaveGame;
        }

        SandboxSave sandboxSave = new SandboxSave();
        sandboxSave.RedMap = RedSandboxMapEditor.ToSpawnMap();
        sandboxSave.BlueMap = BlueSandboxMapEditor.ToSpawnMap();
        manager.SaveSandbox(name, sandboxSave);    
    }

    /// <summary>
    /// Loads the sandbox info from disk.
    /// </summary>
    public void LoadSandbox()
    {
        LoadSandboxWithName(SandboxSaveGame);
    }

    /// <summary>
    /// Loads the sandbox info from disk with a specific
    /// named save game.
    /// </summary>
    /// <param name="name">The name of the save game.</param>
    public void LoadSandboxWithName(string name)
    {
        SaveManager manager = SaveManager.Instance;

        if (name.Length == 0)
        {
            name = DefaultSaveGame;
        }

        SandboxSave sandboxSave = manager.LoadSandbox(name);
        // Only the brushes are passed on, in array order, to rebuild the maps.
        SpawnMapBrush[] brushes = (from b in Brushes
                                   select b.Brush).ToArray();
        RedSandboxMapEditor.FromSpawnMap(sandboxSave.RedMap,
            brushes);
        BlueSandboxMapEditor.FromSpawnMap(sandboxSave.BlueMap,
            brushes);
    }

    /// <summary>
    /// Loads the campaign from disk.
    /// </summary>
    public void LoadCampaign(string name)
    {
        // Campaign levels reuse the sandbox save format, but the name is a full path built in
        // Awake.
        SaveManager manager = SaveManager.Instance;
        SandboxSave sandboxSave = manager.LoadSandbox(name);
        SpawnMapBrush[] brushes = (from b in Brushes
                                   select b.Brush).ToArray();
        RedCampaignMapEditor.FromSpawnMap(sandboxSave.RedMap,
            brushes);
        BlueCampaignMapEditor.FromSpawnMap(sandboxSave.BlueMap,
            brushes);
    }

    /// <summary>
    /// Keeps the game manager alive across scene loads.
    /// </summary>
    private void StartDontDestroy()
    {
        // Without this, every scene change would destroy the manager together with the map editors
        // it holds as children.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Gets the editor references from the map
    /// controls that we keep disabled.
    /// </summary>
    public SpawnMapEditor RedSandboxMapEditor
    {
        get
        {
            return GetSpawnMapEditor(RedSandboxMapObject);
        }
    }

    /// <summary>
    /// Gets the editor references from the map
    /// controls that we keep disabled.
    /// </summary>
    public SpawnMapEditor BlueSandboxMapEditor
    {
        get
        {
            return GetSpawnMapEditor(BlueSandboxMapObject);
        }
    }

    /// <summary>
    /// Gets the editor references from the map
    /// controls that we keep disabled.
    /// </summary>
    public SpawnMapEditor RedCampaignMapEditor
    {
        get
        {
            return GetSpawnMapEditor(RedCampaignMapObject);
        }
    }

    /// <summary>
    /// Gets the editor references from the map
    /// controls that we keep disabled.
    /// </summary>
    public SpawnMapEditor BlueCampaignMapEditor
    {
        get
        {
            return GetSpawnMapEditor(BlueCampaignMapObject);
        }
    }

    /// <summary>
    /// The map object for the current red map editor.
    /// </summary>
    public GameObject CurrentRedMapObject
    {
        get
        {
            if (PlayState == PlayState.Campaign)
            {
                return RedCampaignMapObject;
            }
            else
            {
                return RedSandboxMapObject;
            }
        }
    }

    /// <summary>
    /// The map object for the current blue map editor.
    /// </summary>
    public GameObject CurrentBlueMapObject
    {
        get
        {
            if (PlayState == PlayState.Campaign)
            {
                return BlueCampaignMapObject;
            }
            else
            {
                return BlueSandboxMapObject;
            }
        }
    }

    /// <summary>
    /// Gets the current red map editor based on PlayState.
    /// </summary>
    public SpawnMapEditor CurrentRedMapEditor
    {
        get
        {
            if (PlayState == PlayState.Campaign)
            {
                return RedCampaignMapEditor;
            }
            else
            {
                return RedSandboxMapEditor;
            }
        }
    }

    /// <summary>
    /// Gets the current blue map editor based on PlayState.
    /// </summary>
    public SpawnMapEditor CurrentBlueMapEditor
    {
        get
        {
            if (PlayState == PlayState.Campaign)
            {
                return BlueCampaignMapEditor;
            }
            else
            {
                return BlueSandboxMapEditor;
            }
        }
    }

    /// <summary>
    /// Gets the current red map from the current red editor.
    /// </summary>
    public SpawnMap GetCurrentRedMap()
    {
        return CurrentRedMapEditor.ToSpawnMap();
    }

    /// <summary>
    /// Gets the current blue map from the current blue editor.
    /// </summary>
    public SpawnMap GetCurrentBlueMap()
    {
        return CurrentBlueMapEditor.ToSpawnMap();
    }

    /// <summary>
    /// Gets the spawn map editor for the given object
    /// which is a game object that is a map.
    /// </summary>
    /// <param name="obj">Get the editor from the map object.</param>
    /// <returns>The spawn map editor.</returns>
    private SpawnMapEditor GetSpawnMapEditor(GameObject obj)
    {
        // Returns null if the object has no SpawnMapEditor, so the editor properties depend on the
        // map objects made by CreateMapObject.
        return obj.GetComponent<SpawnMapEditor>();
    }

    /// <summary>
    /// Inits the play state, which is given when the game start.
    /// </summary>
    private void InitState()
    {
        PlayState = PlayState.Initializing;
        SceneState = SceneState.Initializing;
    }

    /// <summary>
    /// Creates a map object and sets it as a child
    /// of the game manager.
    /// </summary>
    /// <returns>The map object.</returns>
    private GameObject CreateMapObject()
    {
        GameObject mapObject = new GameObject();
        mapObject.AddComponent<SpawnMapEditor>();
        // Parenting to the manager keeps the map objects alive through scene loads along with the
        // manager.
        mapObject.transform.parent = transform;
        return mapObject;
    }

    /// <summary>
    /// Setups the map editor with the spawn map.
    /// </summary>
    private void InitMap()
    {
        // Map objects assigned in the inspector are kept, and only missing ones are created.
        if (RedCampaignMapObject == null)
        {
            RedCampaignMapObject = CreateMapObject();
        }

        if (BlueCampaignMapObject == null)
        {
            BlueCampaignMapObject = CreateMapObject();
        }

        if (RedSandboxMapObject == null)
        {
            RedSandboxMapObject = CreateMapObject();
        }

        if (BlueSandboxMapObject == null)
        {
            BlueSandboxMapObject = CreateMapObject();
        }

        // The editors are cleared only after all four map objects exist, because clearing reads
        // their components.
        ClearCampaign();
        ClearSandbox();
    }

    /// <summary>
    /// Initializes the campaign state and replaces it with
    /// the saved progress when there is any.
    /// </summary>
    private void InitCampaign()
    {
        CampaignState = new CampaignState();
        CampaignState.MaxLevel = 1;
        CampaignState.CurrentLevel = 0;
        CampaignState.Team = GameTeam.TeamBlue;

        ProgressSave progress =
            SaveManager.Instance.LoadProgress(Application.dataPath + "/Progress");
        // The saved progress replaces the defaults above completely, including CurrentLevel.
        if (progress != null)
        {
            CampaignState = progress.CampaignState;
        }
    }

    /// <summary>
    /// Clears the red and blue map editors for the sandbox.
    /// </summary>
    private void ClearSandbox()
    {
        RedSandboxMapEditor.Clear();
        BlueSandboxMapEditor.Clear();
    }

    /// <summary>
    /// Clears the red and blue map editors for the campaign.
    /// </summary>
    private void ClearCampaign()
    {
        RedCampaignMapEditor.Clear();
        BlueCampaignMapEditor.Clear();
    }

    /// <summary>
    /// Initializes the brushes so that they are ready
    /// when used by the map editor.
    /// </summary>
    private void InitBrushes()
    {
        SpawnableUnitRegistry registry =
            SpawnableUnitRegistry.Instance;
        // A null array is replaced with an empty one, so later LINQ queries over Brushes do not
        // throw.
        if (Brushes == null)
        {
            Brushes = new BrushAssignment[0];
        }
        foreach (BrushAssignment b in Brushes)
        {
            registry.RegisterSpawnable(b.Unit);
        }
    }

    /// <summary>
    /// Initializes the game play stats.
    /// </summary>
    private void InitStats()
    {
        CurrentGamePlayStats = new List<GamePlayStats>();
    }

    /// <summary>
    /// This prepares the behavior for the first time.
    /// </summary>
    private void Awake()
    {
        CampaignConfig = new Dictionary<CampaignLevel, LevelConfiguration>();

        string resourceFolder = Application.dataPath + "/Extra/Saves/";

        // The arguments are the save path, the battle scene, the money limit and the unit limit. A
        // unit limit of -1 is passed for every level.
        CampaignConfig.Add(new CampaignLevel(GameTeam.TeamBlue, 1),
            new LevelConfiguration(resourceFolder + "AlphaBlue1",
            "MainGame2", 1300, -1));
        CampaignConfig.Add(new CampaignLevel(GameTeam.TeamBlue, 2),
            new LevelConfiguration(resourceFolder + "AlphaBlue2",
            "MainGame7", 1400, -1));
        CampaignConfig.Add(new CampaignLevel(GameTeam.TeamBlue, 3),
            new LevelConfiguration(resourceFolder + "AlphaBlue3",
            "MainGame8", 2000, -1));
        CampaignConfig.Add(new CampaignLevel(GameTeam.TeamBlue, 4),
            new LevelConfiguration(resourceFolder + "AlphaBlue4",
            "MainGame9", 3500, -1));
        CampaignConfig.Add(new CampaignLevel(GameTeam.TeamBlue, 5),
            new LevelConfiguration(resourceFolder + "AlphaBlue5",
            "MainGame10", 6000, -1));

        // The handler is subscribed first so it catches every later scene load. It is never
        // removed.
        SceneManager.sceneLoaded += OnSceneLoaded;
        StartDontDestroy();
        InitState();
        InitMap();
        InitBrushes();
        InitCampaign();
        InitStats();
        // InitGame comes last because it can navigate right away and needs the maps, brushes and
        // campaign state ready.
        InitGame();
    }
}
