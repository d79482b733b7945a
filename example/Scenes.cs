/*
 * Registers with Host one builder per scene name; each builder creates its scene's objects through
 * Root and Element, sets their fields, and calls Activate at the end. Root objects wait in the
 * shared Pending list until Activate turns them all on. Most scenes hang UI elements off a canvas
 * covering the screen. Buttons call GameManager methods by name through GameManagerAction, and
 * GameManagerLoader components tie GameManager properties to the behaviours they feed. The editor
 * scenes read the brushes that Init gave to GameManager, and all battle scene names share one
 * builder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What each scene file of the game holds, built when SceneManager loads the scene: only the objects
/// the scene's jobs need, wired as the scene would wire them. Objects are made inactive, given their
/// fields and then activated, so that their Awake sees the fields, as for objects loaded from a scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each of these names gets the same Battle builder from Register; a battle scene missing here
    /// has no builder at all.
    /// </summary>
    public static readonly string[] BattleScenes = { "MainGame", "MainGame2", "MainGame3", "MainGame7", "MainGame8", "MainGame9", "MainGame10" };

    /// <summary>Whether the Init scene's GameManager goes straight to the sandbox.</summary>
    public static bool GoToSandboxOnInit = true;

    /// <summary>
    /// Sandbox and CampaignEditor share one Editor method through lambdas that differ only in the
    /// campaign flag. GoToSandboxOnInit has to be set before the Init scene loads, as Game.Setup
    /// does, because Init copies it when built.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Init", Init);
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("CampaignMenu", CampaignMenu);
        Host.RegisterScene("OptionsMenu", OptionsMenu);
        Host.RegisterScene("Sandbox", () => Editor(false));
        Host.RegisterScene("CampaignEditor", () => Editor(true));
        foreach (string scene in BattleScenes)
        {
            Host.RegisterScene(scene, Battle);
        }
        Host.RegisterScene("GamePlayStats", GamePlayStats);
    }

    /// <summary>
    /// Root adds to this list and Activate empties it. Only root objects go in; Element children
    /// become active along with their root.
    /// </summary>
    private static readonly List<GameObject> Pending = new List<GameObject>();

    /// <summary>A new root object, inactive until the scene is built.</summary>
    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Pending.Add(go);
        return go;
    }

    /// <summary>Activates the objects made since the last activation, as a loaded scene does.</summary>
    public static void Activate()
    {
        // The loop runs over a copy, so an Awake or OnEnable triggered by SetActive that calls
        // Root does not break the enumeration.
        foreach (GameObject go in Pending.ToArray())
        {
            go.SetActive(true);
        }
        Pending.Clear();
    }

    /// <summary>A canvas covering the screen; its children are placed in screen pixels.</summary>
    private static GameObject Canvas()
    {
        // Anchors stretch to the whole parent with zero size delta and a bottom-left pivot, so
        // Element offsets are screen pixels from the bottom left. Each call makes a new root named
        // Canvas.
        GameObject canvas = Root("Canvas");
        RectTransform rect = canvas.AddComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = Vector2.zero;
        rect.sizeDelta = Vector2.zero;
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    /// <summary>A UI element at (x, y) pixels from the bottom left, w by h.</summary>
    public static GameObject Element(GameObject parent, string name, float x, float y, float w, float h)
    {
        // Both anchors and the pivot sit at the bottom-left corner, so anchoredPosition is the
        // offset of the element's corner from its parent's corner. Element(canvas, "RedMap", 100,
        // 300, 500, 500) spans x 100 to 600 and y 300 to 800. Elements are not added to Pending.
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("UI");
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.SetParent(parent.transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.zero;
        rect.pivot = Vector2.zero;
        rect.sizeDelta = new Vector2(w, h);
        rect.anchoredPosition = new Vector2(x, y);
        return go;
    }

    /// <summary>
    /// A fixed 200 × 30 text element. Callers use the returned Text's gameObject to add a
    /// controller beside it.
    /// </summary>
    private static Text Label(GameObject parent, string name, float x, float y)
    {
        return Element(parent, name, x, y, 200, 30).AddComponent<Text>();
    }

    /// <summary>A button whose click calls the GameManager method named, through GameManagerAction.</summary>
    private static Button ActionButton(GameObject parent, string name, string method, float y)
    {
        // Every ActionButton is 160 × 30 at x = 20; only y varies. The click listener is added in
        // code, so it exists as soon as the button is built.
        GameObject go = Element(parent, name, 20, y, 160, 30);
        Button button = go.AddComponent<Button>();
        GameManagerAction action = go.AddComponent<GameManagerAction>();
        action.MethodName = method;
        button.onClick.AddListener(action.Action);
        return button;
    }

    private static void BackOnEscape(GameObject parent)
    {
        // A zero-size element whose only job is the key handler. Escape leads to the same GoBack
        // call as a Back button.
        GameObject go = Element(parent, "BackKey", 0, 0, 0, 0);
        GameManagerAction back = go.AddComponent<GameManagerAction>();
        back.MethodName = "GoBack";
        EventOnKey key = go.AddComponent<EventOnKey>();
        key.Key = "escape";
        key.Event = new UnityEvent();
        key.Event.AddListener(back.Action);
    }

    private static void Camera(string name, Vector3 position, Quaternion rotation)
    {
        // The MainCamera tag is what Unity's Camera.main looks for. Each scene builds its own
        // camera.
        GameObject go = Root(name);
        go.tag = "MainCamera";
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.AddComponent<Camera>();
    }

    private static void Init()
    {
        // The mixer is created with the parameter names MusicVolume and SoundEffectsVolume. Music
        // and effects get separate sources; the music source loops at volume 0.32, and both menu
        // and battle clips are 120 seconds long.
        GameObject audio = Root("AudioManager");
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.AudioMixer = Host.CreateMixer("Mixer", "MusicVolume", "SoundEffectsVolume");
        audioManager.MusicAudioSource = audio.AddComponent<AudioSource>();
        audioManager.MusicAudioSource.loop = true;
        audioManager.MusicAudioSource.volume = 0.32f;
        audioManager.EffectsAudioSource = audio.AddComponent<AudioSource>();
        audioManager.MenuAudioClip = Prefabs.Clip("Menu", 120);
        audioManager.BattleAudioClip = Prefabs.Clip("Battle", 120);

        // Of these builders, only Init adds a GameManager and an AudioManager. The brushes come
        // from Prefabs.Brushes, so Prefabs.Build must already have run. Editor later reads them
        // back through GameManager.InstanceObject.
        GameObject manager = Root("GameManager");
        GameManager gameManager = manager.AddComponent<GameManager>();
        gameManager.Brushes = Prefabs.Brushes();
        gameManager.GoToSandboxOnInit = GoToSandboxOnInit;

        GameObject canvas = Canvas();
        GameObject splash = Element(canvas, "Splash", 0, 0, 1920, 1080);
        splash.AddComponent<Image>();
        Camera("Main Camera", new Vector3(0, 10, -10), Quaternion.identity);
        Activate();
    }

    private static void MainMenu()
    {
        // The buttons step down by 40 pixels from y 400. The full-screen splash panel is handed to
        // a SplashScreenController on a zero-size element.
        GameObject canvas = Canvas();
        ActionButton(canvas, "Sandbox", "GoToSandbox", 400);
        ActionButton(canvas, "Campaign", "GoToCampaignMenu", 360);
        ActionButton(canvas, "Options", "GoToOptions", 320);
        ActionButton(canvas, "Quit", "QuitApp", 280);
        Label(canvas, "Version", 20, 20).gameObject.AddComponent<VersionText>();
        GameObject splashPanel = Element(canvas, "SplashPanel", 0, 0, 1920, 1080);
        Element(canvas, "SplashSwitch", 0, 0, 0, 0).AddComponent<SplashScreenController>().SplashScreen = splashPanel;
        BackOnEscape(canvas);
        Camera("Main Camera", new Vector3(0, 10, -10), Quaternion.identity);
        Activate();
    }

    private static void CampaignMenu()
    {
        GameObject canvas = Canvas();
        // Builds one 160-wide button per level, 180 apart from x = 20: level 1 at 20, level 2 at
        // 200, level 3 at 380. The loop variable is copied into chosen before the lambda captures
        // it. Without the copy, every button would pass the shared variable's final value,
        // CampaignLevelCount + 1.
        for (int level = 1; level <= GameManager.CampaignLevelCount; level++)
        {
            GameObject go = Element(canvas, "Level" + level, 20 + 180 * (level - 1), 500, 160, 60);
            Button button = go.AddComponent<Button>();
            go.AddComponent<LevelButton>().Level = level;
            ColorOnLevel color = go.AddComponent<ColorOnLevel>();
            color.Level = level;
            color.UnlockedColor = Color.yellow;
            go.AddComponent<RawImage>().color = Color.gray;
            GameManagerAction action = go.AddComponent<GameManagerAction>();
            action.MethodName = "GoToCampaignLevel";
            int chosen = level;
            button.onClick.AddListener(() => action.ActionInt(chosen));
            // The label's text colour follows whether the level button is interactable.
            GameObject label = Element(go, "Label", 0, 0, 160, 60);
            label.AddComponent<Text>().text = "Level " + level;
            TextColorOnInteractable textColor = label.AddComponent<TextColorOnInteractable>();
            textColor._InteractableObject = go;
            textColor.NormalColor = Color.white;
            textColor.DisabledColor = Color.gray;
        }
        ActionButton(canvas, "StartOver", "CampaignStartOver", 300);
        ActionButton(canvas, "Back", "GoBack", 260);
        BackOnEscape(canvas);
        Activate();
    }

    /// <summary>A slider showing an AudioManager volume when the scene opens and changing it when dragged.</summary>
    private static void VolumeSlider(GameObject parent, string name, string method, float y)
    {
        // The slider is wired both ways: dragging calls the AudioManager method through
        // ActionFloat, and AudioManagerLoader copies the AudioManager property named like the
        // element into the slider's value. So each element name, MusicVolume or EffectsVolume,
        // must also be an AudioManager property name.
        GameObject go = Element(parent, name, 20, y, 200, 30);
        Slider slider = go.AddComponent<Slider>();
        AudioManagerAction action = go.AddComponent<AudioManagerAction>();
        action.MethodName = method;
        slider.onValueChanged.AddListener(action.ActionFloat);
        AudioManagerLoader loader = go.AddComponent<AudioManagerLoader>();
        loader.DependantBehaviour = slider;
        loader.ManagerPropertyName = name;
        loader.PropertyName = "value";
    }

    private static void OptionsMenu()
    {
        GameObject canvas = Canvas();
        VolumeSlider(canvas, "MusicVolume", "ChangeMusicVolume", 400);
        VolumeSlider(canvas, "EffectsVolume", "ChangeEffectsVolume", 360);
        // These buttons are wired by hand because ActionButton only ever adds a GameManagerAction,
        // and these need AudioManagerAction and PlayEffectAction.
        GameObject reset = Element(canvas, "ResetVolume", 20, 320, 200, 30);
        AudioManagerAction resetAction = reset.AddComponent<AudioManagerAction>();
        resetAction.MethodName = "ResetVolume";
        reset.AddComponent<Button>().onClick.AddListener(resetAction.Action);
        GameObject effect = Element(canvas, "PlayEffect", 20, 280, 200, 30);
        PlayEffectAction effectAction = effect.AddComponent<PlayEffectAction>();
        effectAction.clip = Prefabs.Clip("Effect", 2);
        effect.AddComponent<Button>().onClick.AddListener(effectAction.Action);
        ActionButton(canvas, "Back", "GoBack", 240);
        BackOnEscape(canvas);
        Activate();
    }

    /// <summary>The sandbox editor, or the campaign editor: two painters on the current maps.</summary>
    private static void Editor(bool campaign)
    {
        GameObject canvas = Canvas();
        // Painters are keyed by team so the brush buttons built further down can reach their own
        // team's painter.
        Dictionary<GameTeam, SpawnMapPainter> painters = new Dictionary<GameTeam, SpawnMapPainter>();
        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
        {
            string prefix = team == GameTeam.TeamRed ? "Red" : "Blue";
            string mapObject = team == GameTeam.TeamRed ? "CurrentRedMapObject" : "CurrentBlueMapObject";
            // The red map is at x 100 and the blue at x 700, both 500 × 500 from y 300.
            // Program.Pointer treats this as 50 cells of 10 pixels: cell (20, 30) is clicked at
            // corner + (205, 305).
            GameObject map = Element(canvas, prefix + "Map", team == GameTeam.TeamRed ? 100 : 700, 300, 500, 500);
            SpawnMapPainter painter = map.AddComponent<SpawnMapPainter>();
            painter.PixelPrefab = Prefabs.Pixel;
            // The three events are created before anything listens to them; OnUnitChanged later
            // gets the Play button's Reload.
            painter.OnUnitChanged = new UnityEvent();
            painter.OnUnitDrawn = new UnityEvent();
            painter.OnUnitErased = new UnityEvent();
            GameManagerLoader painterLoader = map.AddComponent<GameManagerLoader>();
            painterLoader.DependantBehaviour = painter;
            painterLoader.GameManagerPropertyName = mapObject;
            painterLoader.PropertyName = "EditorObject";
            painters[team] = painter;

            GameObject info = Element(canvas, prefix + "Info", team == GameTeam.TeamRed ? 100 : 700, 820, 300, 40);
            info.AddComponent<Text>();
            // The campaign editor shows SpawnMapCampaignInfo and the sandbox shows SpawnMapInfo.
            // The cast gives the conditional expression one type, and the loader feeds either one
            // the same map object.
            MonoBehaviour infoBehaviour = campaign ? (MonoBehaviour)info.AddComponent<SpawnMapCampaignInfo>() : info.AddComponent<SpawnMapInfo>();
            GameManagerLoader infoLoader = info.AddComponent<GameManagerLoader>();
            infoLoader.DependantBehaviour = infoBehaviour;
            infoLoader.GameManagerPropertyName = mapObject;
            infoLoader.PropertyName = "EditorObject";

            // The group is looked up again by this exact name through canvas.transform.Find, so
            // both places must build the name the same way.
            GameObject group = Element(canvas, prefix + "Brushes", team == GameTeam.TeamRed ? 100 : 700, 200, 500, 60);
            group.AddComponent<SelectGroup>();
        }

        GameObject preview = Element(canvas, "PreviewPanel", 1300, 300, 500, 500);
        GameObject container = Element(preview, "UnitContainer", 0, 0, 500, 300);
        container.AddComponent<UnitPreviewLoader>();
        PreviewPanelLoader previewLoader = preview.AddComponent<PreviewPanelLoader>();
        previewLoader.UnitContainer = container;
        previewLoader.RedTeamColor = Color.red;
        previewLoader.BlueTeamColor = Color.blue;
        previewLoader.Title = Label(preview, "Title", 0, 460).gameObject;
        previewLoader.DescriptionHeader = Label(preview, "DescriptionHeader", 0, 320).gameObject;
        previewLoader.DescriptionContent = Label(preview, "DescriptionContent", 250, 320).gameObject;
        // The panel is a child element, not a root, so Activate does not turn it on; it stays
        // hidden until something activates it.
        preview.SetActive(false);

        int index = 0;
        // index counts across all twelve brushes, and index % 6 picks one of six 80-pixel slots.
        // With the order from Prefabs.Brushes, blue's first brush, the light tank at index 6,
        // lands at x 0. Names such as RedMediumTankBrush are what Program selects by.
        foreach (GameManager.BrushAssignment assignment in GameManager.InstanceObject.GetComponent<GameManager>().Brushes)
        {
            SpawnMapBrush brush = assignment.Brush;
            GameTeam team = brush.UnitIdent.TeamIdent;
            string prefix = team == GameTeam.TeamRed ? "Red" : "Blue";
            GameObject group = canvas.transform.Find(prefix + "Brushes").gameObject;
            GameObject go = Element(group, prefix + brush.UnitIdent.UnitType + "Brush", 80 * (index++ % 6), 0, 70, 60);
            go.AddComponent<Button>();
            go.AddComponent<Image>();
            SelectableControl control = go.AddComponent<SelectableControl>();
            control.SelectGroupObject = group;
            control.SelectedValue = brush;
            control.SelectEvent = new UnityEvent();
            control.UnselectEvent = new UnityEvent();
            // brush and painter are declared inside the loop body, so each lambda captures this
            // iteration's values.
            SpawnMapPainter painter = painters[team];
            control.SelectEvent.AddListener(() => painter.SetBrush(brush));
            control.SelectEvent.AddListener(() => previewLoader.ShowPreviewPanel(brush));
            // Unselecting clears only the painter's brush; the preview panel is left as it is.
            control.UnselectEvent.AddListener(painter.UnsetBrush);
            go.AddComponent<Animator>();
            go.AddComponent<AnimationOnSelected>();
            go.AddComponent<ButtonColorOnSelection>().SelectNormalColor = Color.yellow;
            go.AddComponent<ImageColorOnSelected>().SelectColor = Color.yellow;
            GameObject label = Element(go, "Label", 0, 0, 70, 60);
            label.AddComponent<Text>().text = brush.Name;
            TextColorOnSelection textColor = label.AddComponent<TextColorOnSelection>();
            textColor._SelectableObject = go;
            textColor.SelectColor = Color.yellow;
        }

        // The loader ties IsReadyToPlay to the button's interactable, and each painter's
        // OnUnitChanged calls Reload so the state is loaded again after unit changes.
        // Program.Press clicks only while interactable is true.
        Button play = ActionButton(canvas, "Play", "GoToGamePlay", 150);
        GameManagerLoader ready = play.gameObject.AddComponent<GameManagerLoader>();
        ready.DependantBehaviour = play;
        ready.GameManagerPropertyName = "IsReadyToPlay";
        ready.PropertyName = "interactable";
        foreach (SpawnMapPainter painter in painters.Values)
        {
            painter.OnUnitChanged.AddListener(ready.Reload);
        }
        ActionButton(canvas, "Back", "GoBack", 20);
        if (campaign)
        {
            Label(canvas, "CampaignInfo", 800, 900).gameObject.AddComponent<CampaignInfoController>();
        }
        else
        {
            ActionButton(canvas, "Save", "SaveSandbox", 110);
            Button load = ActionButton(canvas, "Load", "LoadSandbox", 70);
            // These listeners are added after the LoadSandbox listener, so the two painters
            // refresh after the load call has run.
            load.onClick.AddListener(painters[GameTeam.TeamRed].RefreshEditor);
            load.onClick.AddListener(painters[GameTeam.TeamBlue].RefreshEditor);
            GameObject playCount = Element(canvas, "PlayCount", 200, 150, 100, 30);
            GameManagerAction count = playCount.AddComponent<GameManagerAction>();
            count.MethodName = "SetupSandboxPlayCount";
            // The input field passes its text on end of edit to ValueChanged, with ConvertToInt
            // set for the play count.
            count.ConvertToInt = true;
            playCount.AddComponent<InputField>().onEndEdit.AddListener(count.ValueChanged);
            GameObject superSpeed = Element(canvas, "SuperSpeed", 200, 110, 100, 30);
            GameManagerAction speed = superSpeed.AddComponent<GameManagerAction>();
            speed.MethodName = "SetupSandboxSuperSpeed";
            superSpeed.AddComponent<Toggle>().onValueChanged.AddListener(speed.ActionBool);
            GameObject maps = Element(canvas, "MapOption", 200, 70, 100, 30);
            Dropdown dropdown = maps.AddComponent<Dropdown>();
            dropdown.options.Add(new Dropdown.OptionData("Map 1"));
            dropdown.options.Add(new Dropdown.OptionData("Map 2"));
            dropdown.options.Add(new Dropdown.OptionData("Map 3"));
            GameManagerAction switchScene = maps.AddComponent<GameManagerAction>();
            switchScene.MethodName = "SwitchMainGameScene";
            MapOptionSwitcher switcher = maps.AddComponent<MapOptionSwitcher>();
            switcher.Action = switchScene;
            // The lambda ignores the selected index and calls ActionSceneName. The loader below
            // ties the switcher's SceneName to SandboxMainGameScene.
            dropdown.onValueChanged.AddListener(value => switcher.ActionSceneName());
            GameManagerLoader shown = maps.AddComponent<GameManagerLoader>();
            shown.DependantBehaviour = switcher;
            shown.GameManagerPropertyName = "SandboxMainGameScene";
            shown.PropertyName = "SceneName";
        }
        BackOnEscape(canvas);
        Camera("Main Camera", new Vector3(0, 10, -10), Quaternion.identity);
        Activate();
    }

    /// <summary>A flat terrain 200 metres wide around the origin, its ground at y = 0 halfway up its height, with a row of trees on each side.</summary>
    public static GameObject Field()
    {
        // The corner is at (-100, -10, -100), the size 200 × 20 × 200, and every height is 0.5.
        // The surface therefore lies at -10 + 0.5 × 20 = 0 and spans x and z from -100 to 100.
        GameObject terrainObject = Root("Terrain");
        terrainObject.layer = LayerMask.NameToLayer("Environment");
        terrainObject.transform.position = new Vector3(-100, -10, -100);
        TerrainData data = new TerrainData();
        data.heightmapResolution = 65;
        data.size = new Vector3(200, 20, 200);
        float[,] heights = new float[65, 65];
        // The 65 × 65 array is filled through one flat index: i / 65 is the row and i % 65 the
        // column, so i = 130 fills [2, 0].
        for (int i = 0; i < heights.Length; i++)
        {
            heights[i / 65, i % 65] = 0.5f;
        }
        data.SetHeights(0, 0, heights);
        data.treePrototypes = new[] { new TreePrototype { prefab = Prefabs.Tree } };
        List<TreeInstance> trees = new List<TreeInstance>();
        // Tree positions are normalised terrain coordinates: x alternates 0.4 and 0.6, and z steps
        // by 0.05 from 0.2. In world space that gives two rows of six at x = -20 and 20, with z
        // from -60 to 50 in steps of 10, and y 0.5 at ground level.
        for (int i = 0; i < 12; i++)
        {
            float x = 0.4f + 0.2f * (i % 2);
            trees.Add(new TreeInstance { position = new Vector3(x, 0.5f, 0.2f + 0.05f * i), widthScale = 1, heightScale = 1, color = Color.white, prototypeIndex = 0 });
        }
        data.treeInstances = trees.ToArray();
        terrainObject.AddComponent<Terrain>().terrainData = data;
        terrainObject.AddComponent<TerrainCollider>().terrainData = data;
        terrainObject.AddComponent<TerrainController>();
        // Pre-adding is off by default; Battle turns it on and sets its centre and radius.
        terrainObject.AddComponent<TerrainTreeController>().UsePreAdd = false;
        return terrainObject;
    }

    /// <summary>A battle: terrain with trees, the path grid, both teams' spawn points and the winning manager.</summary>
    private static void Battle()
    {
        GameObject terrainObject = Field();
        // The radius of 100 around the origin reaches the terrain edges along both axes.
        terrainObject.GetComponent<TerrainTreeController>().UsePreAdd = true;
        terrainObject.GetComponent<TerrainTreeController>().PreAddCenter = Vector3.zero;
        terrainObject.GetComponent<TerrainTreeController>().PreAddRadius = 100;

        // The grid is 80 × 80 nodes of 2 m, so 160 m per side, smaller than the 200 m terrain.
        // Units and environment count as obstacles.
        GameObject grid = Root("AstarPath");
        AstarPath astar = grid.AddComponent<AstarPath>();
        astar.width = 80;
        astar.depth = 80;
        astar.nodeSize = 2;
        astar.obstacleMask = LayerMask.GetMask("Unit", "Environment");

        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
        {
            bool red = team == GameTeam.TeamRed;
            GameObject spawn = Root(red ? "RedSpawn" : "BlueSpawn");
            // Red spawns at z 25 turned 180° to face -z, and blue at z -25 facing +z, so the two
            // face each other across 50 m.
            spawn.transform.position = new Vector3(0, 0, red ? 25 : -25);
            spawn.transform.rotation = Quaternion.Euler(0, red ? 180 : 0, 0);
            MapSpawningPoint point = spawn.AddComponent<MapSpawningPoint>();
            point.Team = team;
            point.WidthSeparation = 1;
            point.DepthSeparation = 1;
            GameManagerLoader loader = spawn.AddComponent<GameManagerLoader>();
            loader.DependantBehaviour = point;
            loader.GameManagerPropertyName = red ? "GetCurrentRedMap" : "GetCurrentBlueMap";
            spawn.AddComponent<SpawnRegisterTarget>();
            spawn.AddComponent<SpawnRegisterTeam>().Team = team;
            spawn.AddComponent<SpawnEraseTrees>().TerrainObject = terrainObject;
        }

        // Program looks up BannerText by name after the battle and prints its text.
        GameObject canvas = Canvas();
        GameObject banner = Element(canvas, "Banner", 600, 500, 700, 100);
        GameObject bannerText = Element(banner, "BannerText", 0, 0, 700, 100);
        bannerText.AddComponent<Text>();
        GameObject winning = Root("WinningManager");
        // Program polls TrumpManager.Instance.AlreadyProclaimed to end the battle loop. Trump's
        // delay is 1, and the transition component on the same object is given a delay of 2.
        TrumpManager trump = winning.AddComponent<TrumpManager>();
        trump.Delay = 1;
        BannerOnWinning bannerOnWinning = winning.AddComponent<BannerOnWinning>();
        bannerOnWinning.Banner = banner;
        bannerOnWinning.BannerText = bannerText;
        winning.AddComponent<FanfareOnWinning>().Fanfare = Prefabs.Clip("Fanfare", 4);
        winning.AddComponent<GameTransitionOnWinning>().Delay = 2;
        // The camera sits 60 up and 60 back, pitched 45° down, so its view centre hits the ground
        // at the origin, midway between the spawns.
        Camera("Main Camera", new Vector3(0, 60, -60), Quaternion.Euler(45, 0, 0));
        Activate();
    }

    private static void GamePlayStats()
    {
        GameObject canvas = Canvas();
        // Program finds and prints each of these labels by name. The header row sets Header, and
        // the summaries split into red, blue and tie.
        Label(canvas, "StatsHeader", 100, 300).gameObject.AddComponent<StatGameInfoController>().Header = true;
        Label(canvas, "StatsRed", 400, 300).gameObject.AddComponent<StatGameInfoController>().Team = GameTeam.TeamRed;
        Label(canvas, "StatsBlue", 700, 300).gameObject.AddComponent<StatGameInfoController>().Team = GameTeam.TeamBlue;
        Label(canvas, "SummaryRed", 100, 100).gameObject.AddComponent<StatSummaryController>().Team = GameTeam.TeamRed;
        Label(canvas, "SummaryBlue", 400, 100).gameObject.AddComponent<StatSummaryController>().Team = GameTeam.TeamBlue;
        Label(canvas, "SummaryTie", 700, 100).gameObject.AddComponent<StatSummaryController>().Tie = true;
        ActionButton(canvas, "Close", "CloseStats", 20);
        BackOnEscape(canvas);
        Activate();
    }
}
