// The host's scenes: builds the objects that Unity would load from the game's scenes (Menu with its persistent
// managers and UI, a level, Gameplay, the intro). Tests build the same objects through Scenes.Start.

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds in code the object trees that Unity would load from the game's scenes. Start resets the
/// Engine, points persistent data at the save folder, registers Load as the scene loader, loads
/// "Menu" and runs one frame. Load builds the persistent managers and the UI root only on the first
/// Menu load, then a new menu background on every Menu load; Gameplay, names starting with "Intro"
/// and level IDs known to GameManager get their own builders, and any other name builds nothing.
/// BuildUI keeps the end screen and the end-screen medal in static fields so that BuildGetPremium
/// and BuildWorldUnlocked can link them, which makes those popups depend on BuildUI creating them
/// first.
/// </summary>
public static class Scenes {
    /// <summary>
    /// Seconds per frame, used both by Start and by the host's wait command: ten frames per
    /// simulated second.
    /// </summary>
    public const float FrameTime = 0.1f;

    /// <summary>
    /// Each ID becomes a root-level object with a Popup and an animation child. BuildUI later looks
    /// several of these names up with GameObject.Find, so those entries must stay in this list.
    /// </summary>
    static readonly string[] PopupIDs = {
        "FreeSolution", "BuySolutionsPrompt", "WorldUnlocked", "RateMyGame", "MedalGoal", "GetPremium", "CollectMedalToUnlock",
        "CheckConnection", "ReallyQuit", "ChangeLanguage", "DebugMenu", "Credits", "BuySolutions", "SolutionSteps"
    };

    /// <summary>
    /// Keeps the persistent objects from being built twice when the game returns to Menu; Start
    /// clears it together with the Engine.
    /// </summary>
    static bool menuLoaded;
    /// <summary>
    /// Filled by BuildUI and read by BuildGetPremium.
    /// </summary>
    static Menu_EndScreen endScreen;
    /// <summary>
    /// Filled by BuildUI and read by BuildWorldUnlocked.
    /// </summary>
    static EndscreenMedal endscreenMedal;

    /// <summary>Starts the game as Unity would: the Menu scene with its persistent managers, then one frame.</summary>
    public static void Start(string saveFolder) {
        // The Engine is reset first, so objects from an earlier Start do not survive into the new
        // run.
        Engine.Reset();
        Application.persistentDataPath = saveFolder;
        // Registered before LoadLevel, so that loading "Menu" calls Load; later scene changes
        // requested by the game reach Load the same way.
        Application.sceneLoader = Load;
        // Cleared because static fields outlive a Start, so a second Start would otherwise skip
        // the managers that Reset removed.
        menuLoaded = false;
        Application.LoadLevel("Menu");
        Engine.RunFrame(FrameTime);
    }

    /// <summary>Creates the objects of the scene that the code loads.</summary>
    public static void Load(string scene) {
        if (scene == "Menu") {
            if (!menuLoaded) {
                menuLoaded = true;
                BuildManagers();
                BuildUI();
            }
            // The background is not made persistent, so each Menu load builds a new one.
            BuildMenuBackground();
        } else if (scene == "Gameplay") {
            BuildGameplay();
        } else if (scene.StartsWith("Intro")) {
            Make("Intro");
        } else if (GameManager.Instance.GetLevel(scene) != null) {
            BuildLevel(scene);
        }
    }

    #region Helpers
    /// <summary>
    /// Without a parent the object sits at the scene root.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    /// <summary>
    /// Marked to survive scene loads; objects parented under it come along with it.
    /// </summary>
    static GameObject Persistent(string name) {
        GameObject go = Make(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>
    /// A new child object named name that carries a new T.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new() {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>An object shown by its sprite, so that "show" tells when it is on.</summary>
    static GameObject Sprite(string name, GameObject parent, string spriteName) {
        UISprite sprite = Add<UISprite>(name, parent);
        sprite.spriteName = spriteName;
        return sprite.gameObject;
    }

    /// <summary>
    /// The text defaults to empty, so most labels start blank until the game's code fills them.
    /// </summary>
    static UILabel Label(string name, GameObject parent, string text = "") {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A child that plays the object's move-in and move-out.</summary>
    static void Animated(GameObject go) {
        // The child is always named "Animation" and carries both an Animator and a MenuAnimation.
        GameObject animation = Make("Animation", go);
        animation.AddComponent<Animator>();
        animation.AddComponent<MenuAnimation>();
    }

    static List<Transform> StarGoals(GameObject parent) {
        // The goals come in the order one, two and three stars, so list position matches the star
        // count minus one.
        return new List<Transform> {
            Sprite("OneStar", parent, "Goal_OneStar").transform, Sprite("TwoStars", parent, "Goal_TwoStars").transform, Sprite("ThreeStars", parent, "Goal_ThreeStars").transform
        };
    }

    /// <summary>
    /// The returned transform is the goal's root, and its "Label" child comes back through label.
    /// </summary>
    static Transform Goal(string name, GameObject parent, out UILabel label) {
        GameObject goal = Make(name, parent);
        label = Label("Label", goal);
        return goal.transform;
    }
    #endregion

    #region Persistent managers
    static void BuildManagers() {
        GameManager game = Persistent("_GameManager").AddComponent<GameManager>();
        // World1 starts unlocked with six levels, the sixth a bonus level needing two medals.
        // World2 needs 9 stars and has ten levels, World3 needs 30 and has three. The levels with
        // medals test stars (2), score (1000) with time (125 s), sliders (1) with gums (2) and
        // balloons, and buttons (2).
        game.worlds = new List<GameManager.World> {
            World("World1", true, 0, new List<GameManager.Level> {
                Level(new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 2 }),
                Level(new GameManager.Medal { hasMedal = true, scoreAsGoal = true, scoreGoal = 1000, timeAsGoal = true, timeGoal = 125f }),
                Level(new GameManager.Medal { hasMedal = true, useSliders = true, sliders = 1, useGums = true, gums = 2, useBalloons = true }),
                Level(null), Level(null),
                new GameManager.Level { isBonusLevel = true, medalsNeededToUnlock = 2, medal = new GameManager.Medal() }
            }),
            World("World2", false, 9, new List<GameManager.Level> {
                Level(new GameManager.Medal { hasMedal = true, useButtons = true, buttons = 2 }),
                Level(null), Level(null), Level(null), Level(null), Level(null), Level(null), Level(null), Level(null), Level(null)
            }),
            World("World3", false, 30, new List<GameManager.Level> { Level(null), Level(null), Level(null) })
        };

        GameObject sceneManager = Persistent("_SceneManager");
        // The load-screen animator is a child of the scene manager, so it persists with it.
        sceneManager.AddComponent<SceneManager>().loadscreenAnimation = Add<Animator>("LoadScreen", sceneManager);

        QualityManager quality = Persistent("QualityManager").AddComponent<QualityManager>();
        // One atlas setting, named MainMenu, with a new reference atlas.
        quality.atlases = new List<QualityManager.AtlasSetting> { new QualityManager.AtlasSetting { name = "MainMenu", referenceAtlas = new UIAtlas() } };

        BuildTransactionManager();

        Persistent("AdManager").AddComponent<AdManager>();
        GameObject services = Persistent("GameServiceManager");
        GameServiceManager gameServices = services.AddComponent<GameServiceManager>();
        gameServices.starsAchievement = "achievement_all_stars";
        gameServices.medalsAchievement = "achievement_all_medals";
        gameServices.bonusLevelAchievement = "achievement_bonus_level";
        gameServices.worldLeaderboards = new List<string> { "leaderboard_world_1", "leaderboard_world_2", "leaderboard_world_3" };
        // The banner is not made persistent itself but survives scene loads as a child of the
        // persistent service object.
        GameObject banner = Make("AchievementBanner", services);
        gameServices.achievementBanner = banner.AddComponent<Animator>();
        banner.AddComponent<AchievementShown>();
        // Only this title is set on the push manager here.
        Persistent("PushManager").AddComponent<PushManager>().notificationTitle = "A level is ready to play";
        Persistent("MusicManager").AddComponent<MusicManager>();
        Persistent("SolutionManager").AddComponent<SolutionManager>();
        GameObject pool = Persistent("PoolManager");
        // Both pooled objects are children of the pool, so they persist with it.
        pool.AddComponent<PoolManager>().pooledObjects = new List<GameObject> { Make("Bubble1", pool), Make("Bubble2", pool) };
        Persistent("DebugSettings").AddComponent<DebugSettings>();
        Persistent("InternetReachabilityVerifier").AddComponent<InternetReachabilityVerifier>();
    }

    static GameManager.World World(string sprite, bool unlocked, int starsToUnlock, List<GameManager.Level> levels) {
        return new GameManager.World { worldName = sprite, worldSprite = sprite, unlocked = unlocked, starsToUnlock = starsToUnlock, levels = levels };
    }

    static GameManager.Level Level(GameManager.Medal medal) {
        // A null medal is replaced by an empty Medal, so every level built here has one.
        return new GameManager.Level { medal = medal ?? new GameManager.Medal() };
    }

    static void BuildTransactionManager() {
        GameObject shop = Persistent("TransactionManager");
        TransactionManager transactions = shop.AddComponent<TransactionManager>();
        // The prefix the transaction manager is given as its unique ID.
        transactions.uniqueID = "com.example.game.";
        // The fade animator is a child of the transaction manager.
        transactions.fade = Add<Animator>("PurchaseFade", shop);

        GameObject initiating = Make("Purchase_Initiating", shop);
        Purchase_InitiatingTransaction waiting = initiating.AddComponent<Purchase_InitiatingTransaction>();
        waiting.title = Label("Title", initiating);
        waiting.description = Label("Description", initiating);

        GameObject successful = Make("Purchase_Successful", shop);
        Purchase_TransactionSuccessful success = successful.AddComponent<Purchase_TransactionSuccessful>();
        success.title = Label("Title", successful);
        success.description = Label("Description", successful);

        GameObject failed = Make("Purchase_Failed", shop);
        Purchase_TransactionFailed failure = failed.AddComponent<Purchase_TransactionFailed>();
        // Only the failed popup gets its title text now, from Language; the other titles and
        // descriptions start empty.
        failure.title = Label("Title", failed, Language.Get("PURCHASE_FAILED"));

        // Each entry pairs a type with its root and animator; Program.State lists the entries
        // whose root is active.
        transactions.purchasePopups = new List<TransactionManager.PurchasePopup> {
            new TransactionManager.PurchasePopup { type = TransactionManager.PopupType.Initiating, root = initiating, animator = initiating.AddComponent<Animator>(), initiateTransaction = waiting },
            new TransactionManager.PurchasePopup { type = TransactionManager.PopupType.Successful, root = successful, animator = successful.AddComponent<Animator>(), transactionSuccessful = success },
            new TransactionManager.PurchasePopup { type = TransactionManager.PopupType.Failed, root = failed, animator = failed.AddComponent<Animator>(), transactionFailed = failure }
        };
    }
    #endregion

    #region UI root
    static void BuildUI() {
        GameObject root = Persistent("UIRoot");
        UIManager ui = root.AddComponent<UIManager>();
        // The only UICamera built here, so disabling it is what makes the host report input
        // blocked.
        Add<UICamera>("Camera", root);
        ui.popupFade = Add<Animator>("PopupFade", root);

        GameObject anchors = Make("Anchors", root);
        AnchorHandler anchorHandler = anchors.AddComponent<AnchorHandler>();
        anchorHandler.anchorCamera = Add<Camera>("AnchorCamera", anchors);
        // The anchor points sit at x ±360 and y ±640, a 720 by 1280 frame centred on the origin.
        anchorHandler.leftPoint = AnchorPoint("Left", anchors, -360f, 0f);
        anchorHandler.rightPoint = AnchorPoint("Right", anchors, 360f, 0f);
        anchorHandler.topPoint = AnchorPoint("Top", anchors, 0f, 640f);
        anchorHandler.bottomPoint = AnchorPoint("Bottom", anchors, 0f, -640f);

        GameObject transition = Make("TransitionPanel", root);
        transition.AddComponent<Animator>();
        // The zapped fade is a child of the transition panel.
        transition.AddComponent<TransitionManager>().zappedFade = Make("ZappedFade", transition);

        GameObject ingame = Make("Ingame", root);
        // Ingame is the only menu placed in ui.menus.
        Menu menu = ingame.AddComponent<Menu>();
        menu.menuID = "Ingame";
        Animated(ingame);
        GameObject end = Make("EndScreen", ingame);
        // The end screen and its medal sit under Ingame and are kept for the popups built further
        // on.
        endScreen = end.AddComponent<Menu_EndScreen>();
        GameObject medal = Make("EndscreenMedal", end);
        medal.AddComponent<Animator>();
        endscreenMedal = medal.AddComponent<EndscreenMedal>();
        BuildMedalBar(ingame);
        ui.menus = new List<UIManager.menuObject> { new UIManager.menuObject { menu = menu } };

        ui.popups = new List<UIManager.popupObject>();
        // Popups are created and registered in PopupIDs order, each at the UI root.
        foreach (string popupID in PopupIDs) {
            GameObject go = Make(popupID, root);
            Popup popup = go.AddComponent<Popup>();
            popup.popupID = popupID;
            Animated(go);
            ui.popups.Add(new UIManager.popupObject { popup = popup });
        }
        // These lookups work because the objects were just created, are active and are named after
        // their IDs.
        BuildWorldUnlocked(GameObject.Find("WorldUnlocked"));
        GameObject.Find("RateMyGame").AddComponent<Popup_RateMyGame>();
        BuildMedalGoal(GameObject.Find("MedalGoal"));
        BuildGetPremium(GameObject.Find("GetPremium"));
        // The medals-needed label is a child of the same popup object.
        GameObject.Find("CollectMedalToUnlock").AddComponent<Popup_CollectMedalToUnlock>().medalsNeededLabel = Label("MedalsNeeded", GameObject.Find("CollectMedalToUnlock"));
        GameObject.Find("ReallyQuit").AddComponent<Popup_ReallyQuit>();
        BuildSolutionSteps(GameObject.Find("SolutionSteps"));
    }

    static Transform AnchorPoint(string name, GameObject parent, float x, float y) {
        GameObject point = Make(name, parent);
        point.AddComponent<UIAnchor>();
        point.transform.localPosition = new Vector3(x, y, 0f);
        return point.transform;
    }

    static void BuildMedalBar(GameObject parent) {
        GameObject go = Make("MedalBar", parent);
        MedalBar bar = go.AddComponent<MedalBar>();
        GameObject root = Make("Root", go);
        MedalBar.MedalInfo info = new MedalBar.MedalInfo();
        info.root = root;
        info.frame = Add<UISprite>("Frame", root);
        // goalOffset and the frame sizes below are layout values for the medal bar; each of the
        // three sizes pairs a frame width with a badge offset.
        info.goalOffset = 40f;
        info.sizes = new List<MedalBar.FrameSizes> {
            new MedalBar.FrameSizes { frameSize = 300, badgeOffsets = 120f },
            new MedalBar.FrameSizes { frameSize = 400, badgeOffsets = 170f },
            new MedalBar.FrameSizes { frameSize = 500, badgeOffsets = 220f }
        };
        info.twoGoalPluses = Sprite("TwoGoalPluses", root, "Icon_Plus");
        info.threeGoalPluses = Sprite("ThreeGoalPluses", root, "Icon_Plus");
        info.infoRoot = Make("Info", root).transform;
        // The medal sprite also carries the Animation that plays the medal.
        info.medalRoot = Sprite("Medal", root, "Icon_Medal").transform;
        info.medalAnimation = info.medalRoot.gameObject.AddComponent<Animation>();
        info.medalNotCollectedRoot = Sprite("MedalNotCollected", root, "Icon_MedalNotCollected").transform;
        info.medalFrame = Make("MedalFrame", root).transform;
        // One variable serves every Goal call; each goal's info copies the label before the next
        // call overwrites it.
        UILabel label;
        info.timeGoal = new MedalBar.TimeInfo { timeRoot = Goal("TimeGoal", root, out label), timeLabel = label };
        info.scoreGoal = new MedalBar.ScoreInfo { scoreRoot = Goal("ScoreGoal", root, out label), scoreLabel = label };
        info.sliderGoal = new MedalBar.SliderInfo { sliderRoot = Goal("SliderGoal", root, out label), sliderLabel = label };
        info.gumGoal = new MedalBar.GumInfo { gumRoot = Goal("GumGoal", root, out label), gumLabel = label };
        info.buttonGoal = new MedalBar.ButtonInfo { buttonRoot = Goal("ButtonGoal", root, out label), buttonLabel = label };
        info.balloonGoal = new MedalBar.BalloonInfo { balloonRoot = Goal("BalloonGoal", root, out label), balloonLabel = label };
        info.starGoals = StarGoals(root);
        bar.medalInfo = info;
    }
    #endregion

    #region Popups
    static void BuildWorldUnlocked(GameObject go) {
        Popup_WorldUnlocked worldUnlocked = go.AddComponent<Popup_WorldUnlocked>();
        worldUnlocked.worldNameLabel = Label("WorldName", go);
        // The world sprite is a texture, so show prints its texture name or "none".
        worldUnlocked.worldSprite = Add<UITexture>("WorldSprite", go);
        worldUnlocked.glowParticle = Add<ParticleSystem>("Glow", go);
        worldUnlocked.poffParticle = Add<ParticleSystem>("Poff", go);
        // Uses the end-screen medal that BuildUI stored.
        worldUnlocked.endscreenMedal = endscreenMedal;
    }

    static void BuildMedalGoal(GameObject go) {
        Popup_MedalGoal medalGoal = go.AddComponent<Popup_MedalGoal>();
        medalGoal.title = Label("Title", go);
        medalGoal.medalCollectedFrame = Sprite("MedalCollectedFrame", go, "Frame_MedalCollected");
        Popup_MedalGoal.MedalInfo info = new Popup_MedalGoal.MedalInfo();
        // Layouts for one, two and three goals; the two-goal and three-goal layouts space their
        // slots 200 apart: −100 and 100, then −200, 0 and 200.
        info.goalInfo = new List<Popup_MedalGoal.GoalInfo> {
            new Popup_MedalGoal.GoalInfo { root = Sprite("OneGoal", go, "Layout_OneGoal"), positions = new List<Vector2> { new Vector2(0f, 0f) } },
            new Popup_MedalGoal.GoalInfo { root = Sprite("TwoGoals", go, "Layout_TwoGoals"), positions = new List<Vector2> { new Vector2(-100f, 0f), new Vector2(100f, 0f) } },
            new Popup_MedalGoal.GoalInfo { root = Sprite("ThreeGoals", go, "Layout_ThreeGoals"), positions = new List<Vector2> { new Vector2(-200f, 0f), new Vector2(0f, 0f), new Vector2(200f, 0f) } }
        };
        // As in the medal bar, the label variable is reused for each goal.
        UILabel label;
        info.timeGoal = new Popup_MedalGoal.TimeInfo { timeRoot = Goal("TimeGoal", go, out label), timeLabel = label };
        info.scoreGoal = new Popup_MedalGoal.ScoreInfo { scoreRoot = Goal("ScoreGoal", go, out label), scoreLabel = label };
        info.sliderGoal = new Popup_MedalGoal.SliderInfo { sliderRoot = Goal("SliderGoal", go, out label), sliderLabel = label };
        info.gumGoal = new Popup_MedalGoal.GumInfo { gumRoot = Goal("GumGoal", go, out label), gumLabel = label };
        info.buttonGoal = new Popup_MedalGoal.ButtonInfo { buttonRoot = Goal("ButtonGoal", go, out label), buttonLabel = label };
        info.balloonGoal = new Popup_MedalGoal.BalloonInfo { balloonRoot = Goal("BalloonGoal", go, out label), balloonLabel = label };
        info.starGoals = StarGoals(go);
        medalGoal.medalInfo = info;
    }

    static void BuildGetPremium(GameObject go) {
        Popup_GetPremium getPremium = go.AddComponent<Popup_GetPremium>();
        getPremium.title = Label("Title", go);
        getPremium.timeLabel = Label("Time", go);
        getPremium.lockFill = Add<UISprite>("LockFill", go);
        getPremium.waitingAnimator = Add<Animator>("Lock", go);
        getPremium.noVideosAvailableLabel = Label("NoVideos", go);
        getPremium.premiumButtonLabel = Label("PremiumPrice", go);
        GameObject video = Make("VideoButton", go);
        getPremium.videoButton = video.AddComponent<BoxCollider>();
        getPremium.videoButtonSprite = video.AddComponent<UISprite>();
        getPremium.showAdAnimator = video.AddComponent<Animator>();
        getPremium.videoButtonTitleLabel = Label("VideoTitle", video);
        getPremium.videoButtonLabel = Label("VideoTime", video);
        // Uses the end screen that BuildUI stored; it would be null if this ran before BuildUI had
        // created it.
        getPremium.endScreen = endScreen;

        // The centring helper works on the video button's time label and a new icon, placed at x
        // 30 and −90 with widths 160 and 40.
        CenterIconAndLabel center = video.AddComponent<CenterIconAndLabel>();
        center.label = getPremium.videoButtonLabel;
        center.label.transform.localPosition = new Vector3(30f, 0f, 0f);
        center.label.width = 160;
        center.icon = Add<UISprite>("VideoIcon", video);
        center.icon.transform.localPosition = new Vector3(-90f, 0f, 0f);
        center.icon.width = 40;
    }

    static void BuildSolutionSteps(GameObject go) {
        Popup_SolutionSteps solutionSteps = go.AddComponent<Popup_SolutionSteps>();
        solutionSteps.oneStep = Sprite("OneStepLayout", go, "Layout_OneStep");
        solutionSteps.twoSteps = Sprite("TwoStepsLayout", go, "Layout_TwoSteps");
        solutionSteps.threeSteps = Sprite("ThreeStepsLayout", go, "Layout_ThreeSteps");
        // Four steps with their prices: Medal 3, OneStep 1, HalfWay 2, FullSolve 4; each gets its
        // own child with buy and show buttons and a price label.
        solutionSteps.solutionSteps = new List<Popup_SolutionSteps.SolutionStep> {
            SolutionStep("Medal", 3, go), SolutionStep("OneStep", 1, go), SolutionStep("HalfWay", 2, go), SolutionStep("FullSolve", 4, go)
        };
        // One inventory label.
        solutionSteps.solutionInventory = new List<UILabel> { Label("Inventory", go) };
    }

    static Popup_SolutionSteps.SolutionStep SolutionStep(string id, int price, GameObject parent) {
        GameObject button = Make(id, parent);
        return new Popup_SolutionSteps.SolutionStep {
            id = id, price = price,
            buyButtons = new List<GameObject> { Sprite("Buy", button, "Button_Buy") },
            showButtons = new List<GameObject> { Sprite("Show", button, "Button_Show") },
            priceLabels = new List<UILabel> { Label("Price", button) }
        };
    }
    #endregion

    #region Menu background and screens
    static void BuildMenuBackground() {
        GameObject background = Make("MenuBackground");
        BackgroundManager backgroundManager = Add<BackgroundManager>("_BackgroundManager", background);
        // Background stops along x, 2000 apart: LevelSelect −4000, WorldSelect −2000, MainMenu 0,
        // Options 2000. Program.State prints the active one by name.
        backgroundManager.positions = new List<BackgroundManager.Position> {
            new BackgroundManager.Position { name = "MainMenu", position = new Vector3(0f, 0f, 0f) },
            new BackgroundManager.Position { name = "WorldSelect", position = new Vector3(-2000f, 0f, 0f) },
            new BackgroundManager.Position { name = "LevelSelect", position = new Vector3(-4000f, 0f, 0f) },
            new BackgroundManager.Position { name = "Options", position = new Vector3(2000f, 0f, 0f) }
        };

        GameObject clouds = Make("Clouds", background);
        // The clouds get a renderer with a material named Clouds and an animated UV offset of 0.25
        // along x.
        clouds.AddComponent<Renderer>().sharedMaterial = new Material { name = "Clouds" };
        clouds.AddComponent<AnimateUV>().UVOffset = new Vector2(0.25f, 0f);

        GameObject mainMenuScreen = Make("MainMenu", background);
        Menu3D_MainMenu mainMenu = mainMenuScreen.AddComponent<Menu3D_MainMenu>();
        mainMenu.rateAnimator = Add<Animator>("RateButton", mainMenuScreen);
        mainMenu.removeAdsButton = Sprite("RemoveAds", mainMenuScreen, "Button_RemoveAds");
        mainMenu.googlePlusSignIn = Sprite("SignIn", mainMenuScreen, "Button_SignIn");
        mainMenu.googlePlusSignOut = Sprite("SignOut", mainMenuScreen, "Button_SignOut");

        GameObject optionsScreen = Make("Options", background);
        Menu3D_Options options = optionsScreen.AddComponent<Menu3D_Options>();
        options.soundOn = Sprite("SoundOn", optionsScreen, "Toggle_SoundOn");
        options.soundOff = Sprite("SoundOff", optionsScreen, "Toggle_SoundOff");
        options.musicOn = Sprite("MusicOn", optionsScreen, "Toggle_MusicOn");
        options.musicOff = Sprite("MusicOff", optionsScreen, "Toggle_MusicOff");
        // The debug button is built as a sprite with the others.
        options.debugButton = Sprite("DebugButton", optionsScreen, "Button_Debug");

        BuildWorldSelect(background);
        BuildLevelSelect(background);
    }

    static void BuildWorldSelect(GameObject background) {
        GameObject screen = Make("WorldSelect", background);
        Menu3D_WorldSelect worldSelect = screen.AddComponent<Menu3D_WorldSelect>();
        // A collider covering the screen, 2000 by 1000 units.
        screen.AddComponent<BoxCollider>().size = new Vector3(2000f, 1000f, 1f);
        GameObject list = Make("Worlds", screen);
        worldSelect.worldInfos = new List<WorldInfo>();
        // Three entries, one for each world in BuildManagers, placed 600 apart: World1 at 0,
        // World2 at 600, World3 at 1200.
        for (int i = 0; i < 3; i++) {
            GameObject entry = Make("World" + (i + 1), list);
            entry.transform.localPosition = new Vector3(i * 600f, 0f, 0f);
            entry.AddComponent<BoxCollider>().size = new Vector3(500f, 800f, 1f);
            WorldInfo info = entry.AddComponent<WorldInfo>();
            GameObject root = Make("Root", entry);
            info.icon = Add<UITexture>("Icon", root);
            info.playButton = Sprite("Play", root, "Button_Play");
            info.playButton.AddComponent<BoxCollider>();
            info.lockedRoot = Sprite("Locked", root, "Icon_Lock");
            // The stars-needed label is a child of the lock, so it shows and hides with it.
            info.starsNeeded = Label("StarsNeeded", info.lockedRoot);
            info.allStarsCollected = Sprite("AllStars", root, "Icon_AllStars");
            info.allMedalsCollected = Sprite("AllMedals", root, "Icon_AllMedals");
            GameObject progress = Make("Progress", root);
            progress.AddComponent<UISprite>();
            // The progress object gets a sprite for the CountUpFill to drive.
            info.countUpFill = progress.AddComponent<CountUpFill>();
            worldSelect.worldInfos.Add(info);
        }
    }

    static void BuildLevelSelect(GameObject background) {
        GameObject screen = Make("LevelSelect", background);
        Menu3D_LevelSelect levelSelect = screen.AddComponent<Menu3D_LevelSelect>();
        levelSelect.regularLevelGrid = Add<UIGrid>("RegularGrid", screen);
        levelSelect.bonusLevelGrid = Add<UIGrid>("BonusGrid", screen);
        // One template button for regular levels and one for bonus levels; the bonus one differs
        // only in its medals-needed label.
        levelSelect.regularLevelButton = LevelButton("LevelButton", screen, false);
        levelSelect.bonusLevelButton = LevelButton("BonusLevelButton", screen, true);
        levelSelect.removeAdsButton = Sprite("RemoveAds", screen, "Button_RemoveAds");
        levelSelect.starsCollectedLabel = Label("Stars", screen);
        levelSelect.medalsCollectedLabel = Label("Medals", screen);
    }

    static GameObject LevelButton(string name, GameObject parent, bool bonus) {
        GameObject button = Make(name, parent);
        Button_LevelLoad levelLoad = button.AddComponent<Button_LevelLoad>();
        levelLoad.levelNumberLabel = Label("Number", button);
        levelLoad.lockedRoot = Sprite("Locked", button, "Icon_Lock");
        levelLoad.stars = new List<UISprite>();
        for (int i = 1; i <= 3; i++) {
            UISprite star = Add<UISprite>("Star" + i, button);
            // Each star gets a scale tween towards 1.3.
            star.gameObject.AddComponent<TweenScale>().to = new Vector3(1.3f, 1.3f, 1f);
            levelLoad.stars.Add(star);
        }
        levelLoad.medalRoot = Sprite("Medal", button, "Icon_Medal");
        // The collected medal is a child of the medal, so it appears only while the medal root is
        // shown.
        levelLoad.medalCollectedRoot = Sprite("MedalCollected", levelLoad.medalRoot, "Icon_MedalCollected");
        if (bonus) {
            levelLoad.medalsNeededLabel = Label("MedalsNeeded", levelLoad.lockedRoot);
        }
        return button;
    }
    #endregion

    #region Level, gameplay
    /// <summary>A level: its background with the solution steps (1 to 4 of them, by the level's number).</summary>
    static void BuildLevel(string levelID) {
        GameObject level = Make("LevelBackground");
        BakeSettings bake = level.AddComponent<BakeSettings>();
        bake.setPosition = true;
        bake.startPosition = new Vector3(0f, -50f, 0f);
        GameObject steps = Make("SolutionSteps", level);
        // The step count comes from the ID's last two characters, which must parse as a number: an
        // ID ending in 07 gives 1 + 7 % 4 = 4 steps, one ending in 12 gives 1 + 0 = 1.
        int count = 1 + int.Parse(levelID.Substring(levelID.Length - 2)) % 4;
        for (int i = 1; i <= count; i++) {
            // Steps start hidden, so show lists them only once the game turns them on.
            Sprite("Step" + i, steps, "Solution_Step" + i).SetActive(false);
        }
        // The medal solution likewise starts hidden.
        Sprite("MedalSolution", level, "Solution_Medal").SetActive(false);
    }

    static void BuildGameplay() {
        // The gameplay manager holds the background camera and the end-screen camera; the shadow
        // camera is built but only kept as a child.
        GameObject gameplay = Make("_GameplayManager");
        GameplayManager gameplayManager = gameplay.AddComponent<GameplayManager>();
        gameplayManager.backgroundCamera = Add<Camera>("BackgroundCamera", gameplay);
        GameObject shadow = Make("ShadowCamera", gameplay);
        shadow.AddComponent<Camera>();
        shadow.AddComponent<CameraShadow>().shadowShader = new Shader { name = "Shadow" };

        // The end-screen camera and the character are root objects, not children of the gameplay
        // manager.
        GameObject endScreenCamera = Make("EndScreenCamera");
        endScreenCamera.AddComponent<Animator>();
        gameplayManager.endScreenCamera = endScreenCamera.AddComponent<EndScreenCamera>();

        GameObject character = Make("Character");
        character.AddComponent<Character>();
        // The character animator events sit on a child of the character.
        Make("CharacterAnimator", character).AddComponent<CharacterAnimatorEvents>();
    }
    #endregion
}
