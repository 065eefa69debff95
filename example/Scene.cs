/*
 * Builds the whole game scene in code and then starts it. Every scene root is made through Root,
 * which creates it inactive and records it in _roots. The Build helpers then fill the roots with
 * children, components and references, while prefab templates are made through Asset and kept out
 * of _roots. Only at the end of Build is each root activated, in creation order, so the order of
 * the Root calls is the order in which the roots start. Ui, Add and Child are the shared helpers,
 * giving UI children a RectTransform under their parent.
 */
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the engine would load it: the managers, the screens, the
/// prefabs and their data. Each root is built inactive and filled, then activated in an order in
/// which every Awake and Start finds what it needs.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Roots in creation order; the loop at the end of Build activates them in this order.
    /// </summary>
    private static readonly List<GameObject> _roots = new List<GameObject>();

    public static void Build()
    {
        // Cleared so that a second Build activates only the roots it creates itself.
        _roots.Clear();
        // Language and phrases are set before any root is activated. Both phrase keys map to
        // themselves.
        LeanLocalization.CurrentLanguage = "English";
        LeanLocalization.Phrases["PLAYER"] = "PLAYER";
        LeanLocalization.Phrases["BEST"] = "BEST";

        // First root. Passing RectTransform to the constructor gives the canvas a RectTransform
        // from the start, like the UI children made under it.
        GameObject canvas = Root("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        UIManager ui = Root("UIManager").AddComponent<UIManager>();
        // The UIManager's reference set, filled by the BuildCameras, BuildHome, BuildGame and
        // BuildGameOver calls below before the UIManager is activated.
        UIManager.EditorReferences r = ui.references;
        r.Canvas = canvas.GetComponent<Canvas>();
        BuildCameras(r);
        BuildHome(r, Ui("Home", canvas));
        // Game, GameOver and DebugMode are created inactive, so only Home is shown once the canvas
        // is activated.
        BuildGame(r, Ui("Game", canvas, false));
        BuildGameOver(r, Ui("GameOver", canvas, false));
        r.DebugMode = Ui("DebugMode", canvas, false);

        ColorManager colors = Root("ColorManager").AddComponent<ColorManager>();
        // Six colours. The three lists stay the same length and order because ConvertAll maps them
        // one to one.
        colors.Colors = new List<Color> { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.9f), new Color(0.3f, 0.8f, 0.4f), new Color(0.9f, 0.8f, 0.2f), new Color(0.7f, 0.4f, 0.9f), new Color(1f, 0.6f, 0.2f) };
        // Unity's Color times a float scales alpha too: (0.9, 0.3, 0.3, 1) becomes (0.63, 0.21,
        // 0.21, 0.7). Score colours use 0.5 the same way.
        colors.ShadowColors = colors.Colors.ConvertAll(c => c * 0.7f);
        colors.ScoreColors = colors.Colors.ConvertAll(c => c * 0.5f);
        Root("NameManager").AddComponent<NameManager>();
        Root("DebugManager").AddComponent<DebugManager>().CheatCode = "UNLOCKALL";
        LevelManager levels = Root("LevelManager").AddComponent<LevelManager>();
        levels.Levels = new List<LevelData>();
        // Three levels, each with a 1x1 placeholder icon named "Map 1", "Map 2" and "Map 3".
        for (int i = 1; i <= 3; i++)
        {
            LevelData level = ScriptableObject.CreateInstance<LevelData>();
            level.m_LevelIcon = Placeholder("Map " + i);
            levels.Levels.Add(level);
        }

        // These helpers create their own roots, which puts them after the managers above and
        // before GameManager in activation order.
        BuildAchievements();
        BuildInventory(canvas);
        BuildGameplay();
        BuildDemo(canvas);

        // The last root created, and therefore the last activated.
        GameManager game = Root("GameManager").AddComponent<GameManager>();
        game.EnableAchievements = true;
        game.EnableSkins = true;
        game.EnableMaps = true;
        game.EnablePokedex = true;
        game.EnableFeedbacks = true;
        game.Vibrations = true;
        game.CameraMinSize = 20;
        // The Camera added to GameCamera in BuildCameras.
        game.references.GameCamera = r.GameCamera.GetComponent<Camera>();

        // Activating a root runs Awake on its components here rather than while they were being
        // filled.
        foreach (GameObject root in _roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// Creates the cameras, lights and backdrop as separate roots. Only GameCamera is tagged
    /// MainCamera, which is what Camera.main returns and what PrintScreen checks.
    /// </summary>
    private static void BuildCameras(UIManager.EditorReferences r)
    {
        r.GameCamera = Root("GameCamera");
        r.GameCamera.tag = "MainCamera";
        r.GameCamera.transform.position = new Vector3(0, 0, -50);
        // orthographicSize 20 matches GameManager.CameraMinSize, set to 20 in Build.
        r.GameCamera.AddComponent<Camera>().orthographicSize = 20;
        r.GameCamera.AddComponent<FollowTarget>().references.offset = new Vector3(0, 0, -50);
        r.GameLight = Root("GameLight");
        r.HomeCamera = Root("HomeCamera");
        r.HomeCamera.AddComponent<Camera>();
        // The two skin containers are children of the home camera, so they move with it.
        r.SkinContainer = Child("SkinContainer", r.HomeCamera);
        r.CameraSkinContainer = Child("CameraSkinContainer", r.HomeCamera);
        r.HomeLight = Root("HomeLight");
        r.HomeSpotLight = Child("HomeSpotLight", r.HomeLight).AddComponent<Light>();
        r.SkinSpotLight = Child("SkinSpotLight", r.HomeLight).AddComponent<Light>();
        r.GameOverCamera = Root("GameOverCamera");
        r.GameOverCamera.AddComponent<Camera>();
        r.BackgroundPlane = Root("BackgroundPlane").AddComponent<MeshRenderer>();
        // A new Material copied from the plane's material.
        r.LockedSkinMaterial = new Material(r.BackgroundPlane.material);
        r.PlayerHighLight = Root("PlayerHighLight").transform;
        r.VictoryFX = Root("VictoryFX");
    }

    /// <summary>
    /// Fills the Home screen. Ui and Add children start active unless false is passed; the Pokedex,
    /// level list, map-unlock panel and skin menu are passed false, so they start hidden.
    /// </summary>
    private static void BuildHome(UIManager.EditorReferences r, GameObject home)
    {
        r.Home = home;
        r.Logo = Ui("Logo", home);
        r.LogoBackground = Ui("LogoBackground", home).GetComponent<RectTransform>();
        r.BestContainer = Ui("BestContainer", home).GetComponent<RectTransform>();
        r.BestScoreText = Add<Text>("BestScoreText", r.BestContainer.gameObject);
        r.BestBarShadow = Add<Image>("BestBarShadow", r.BestContainer.gameObject);
        r.BestBar = Add<Image>("BestBar", r.BestContainer.gameObject);
        r.NameField = Add<InputField>("NameField", home);
        r.MapIcon = Add<Image>("MapIcon", home);
        r.LeftElements = Ui("LeftElements", home);
        r.RightElements = Ui("RightElements", home);
        r.BottomElements = Ui("BottomElements", home);
        r.PlayButtonShadow = Add<Image>("PlayButtonShadow", r.BottomElements);
        r.PlayButton = Add<Button>("PlayButton", r.BottomElements);
        // The Button and its Image share one object. PlayButtonImages groups that image with the
        // PlayIcon child.
        r.PlayButtonImage = r.PlayButton.gameObject.AddComponent<Image>();
        r.PlayIcon = Add<Image>("PlayIcon", r.PlayButton.gameObject);
        r.PlayButtonImages = new[] { r.PlayButtonImage, r.PlayIcon };
        r.CrossPromo = Ui("CrossPromo", r.BottomElements).GetComponent<RectTransform>();
        r.SkinButton = Ui("SkinButton", r.LeftElements);
        // The notification marker on the skin button starts hidden.
        r.SkinButtonNotif = Ui("SkinButtonNotif", r.SkinButton, false);
        r.CoinsCounterContainer = Ui("CoinsCounterContainer", r.RightElements);
        r.CoinsCounter = Add<Text>("CoinsCounter", r.CoinsCounterContainer);
        r.MapsBtnShadow = Ui("MapsBtnShadow", r.RightElements);
        r.MapsBtn = Ui("MapsBtn", r.RightElements);
        r.PokedexBtnShadow = Ui("PokedexBtnShadow", r.RightElements);
        r.PokedexBtn = Ui("PokedexBtn", r.RightElements);

        SettingsBar settings = Add<SettingsBar>("SettingsBar", home);
        // The policy Button and its Image share one object. The settings panel below starts
        // hidden.
        settings.references.PolicyButton = Add<Button>("PolicyButton", settings.gameObject);
        settings.references.PolicyImage = settings.references.PolicyButton.gameObject.AddComponent<Image>();
        settings.references.SettingsPanel = Ui("SettingsPanel", settings.gameObject, false);
        Add<Text>("SettingsText", settings.references.SettingsPanel).text = "Settings";
        r.SettingsBar = settings;

        r.Pokedex = Ui("Pokedex", home, false);
        r.PokedexContent = Ui("PokedexContent", r.Pokedex).transform;
        // Slot template made through Asset, so it stays out of _roots and is never activated by
        // Build.
        r.PokedexSlot = Asset("PokedexSlot", typeof(RectTransform));
        Add<Image>("PokedexPicture", r.PokedexSlot);

        r.LevelList = Ui("LevelList", home, false);
        r.LevelListContent = Ui("LevelListContent", r.LevelList).transform;
        // Level slot template holding its icon, best text, and a lock child labelled "Locked".
        r.LevelSlot = Asset("LevelSlot", typeof(RectTransform)).AddComponent<LevelListSlot>();
        r.LevelSlot.references.Icon = Add<Image>("LevelIcon", r.LevelSlot.gameObject);
        r.LevelSlot.references.Best = Add<Text>("LevelBest", r.LevelSlot.gameObject);
        r.LevelSlot.references.Lock = Ui("LevelLock", r.LevelSlot.gameObject);
        Add<Text>("LevelLockText", r.LevelSlot.references.Lock).text = "Locked";

        r.MapUnlockPanel = Ui("MapUnlockPanel", home, false);
        // The pop-up Image is the parent of the unlock text, icon and button.
        r.MapUnlockPopUp = Add<Image>("MapUnlockPopUp", r.MapUnlockPanel);
        Add<Text>("MapUnlockText", r.MapUnlockPopUp.gameObject).text = "New map unlocked!";
        r.MapUnlockLogo = Add<Image>("MapUnlockIcon", r.MapUnlockPopUp.gameObject);
        r.MapUnlockButton = Add<Button>("MapUnlockButton", r.MapUnlockPopUp.gameObject);

        r.SkinMenu = Ui("SkinMenu", home, false);
        // SkinCarousel sits on the same object as SkinList.
        SkinList list = Add<SkinList>("SkinList", r.SkinMenu);
        list.Carousel = list.gameObject.AddComponent<SkinCarousel>();
        // The slot template's Tick child decides whether Commands prints a slot as "(ticked)".
        list.skinSlotPrefab = Asset("SkinSlot", typeof(RectTransform)).AddComponent<SkinSlot>();
        list.skinSlotPrefab.Tick = Ui("Tick", list.skinSlotPrefab.gameObject);
        // Progress text and bar for the skin menu, as children of the SkinUI object.
        SkinUI skinUI = Add<SkinUI>("SkinUI", r.SkinMenu);
        skinUI.skinProgressText = Add<Text>("SkinProgressText", skinUI.gameObject);
        skinUI.skinProgressBar = Add<Image>("SkinProgressBar", skinUI.gameObject);
    }

    /// <summary>
    /// Fills the in-game screen: the score bar, the kill icon, the leaderboard rows, the hidden RV
    /// panel and the feedback template.
    /// </summary>
    private static void BuildGame(UIManager.EditorReferences r, GameObject game)
    {
        r.Game = game;
        r.GameBar = Ui("GameBar", game);
        r.GameBestBarshadow = Add<Image>("GameBestBarShadow", r.GameBar);
        r.GameBestBar = Add<Image>("GameBestBar", r.GameBar);
        r.GameBestBar.gameObject.AddComponent<Shadow>();
        r.GameScoreText = Add<Text>("GameScoreText", r.GameBar);
        r.GameBestScore = Add<Text>("GameBestScore", r.GameBar);
        r.GameKillIcon = Ui("GameKillIcon", game);
        r.KillText = Add<Text>("KillText", r.GameKillIcon);
        r.Leaderboard = Ui("Leaderboard", game);
        // Five rows, named Ranking1 to Ranking5, plus one LocalRanking row. RankingElement leaves
        // each row inactive.
        r.rankingElements = new UIRealTimeRankingElement[5];
        for (int i = 0; i < r.rankingElements.Length; i++)
        {
            r.rankingElements[i] = RankingElement("Ranking" + (i + 1), r.Leaderboard);
        }
        r.localPlayerRanking = RankingElement("LocalRanking", r.Leaderboard);

        r.RVPanel = Ui("RVPanel", game, false);
        // The RVPanel component sits on the panel object itself, which is created inactive.
        RVPanel rv = r.RVPanel.AddComponent<RVPanel>();
        r.RvPopUp = Ui("RvPopUp", r.RVPanel).GetComponent<RectTransform>();
        Add<Text>("RvText", r.RvPopUp.gameObject).text = "Continue?";
        rv.references.TimerText = Add<Text>("RvTimer", r.RvPopUp.gameObject);
        r.AcceptRVButton = Add<Button>("AcceptRVButton", r.RvPopUp.gameObject);
        r.RefuseRVButton = Add<Button>("RefuseRVButton", r.RvPopUp.gameObject);

        // Feedback template made through Asset, with its Text on the same object.
        VisualFeedback feedback = Asset("Feedback", typeof(RectTransform)).AddComponent<VisualFeedback>();
        feedback.references.Text = feedback.gameObject.AddComponent<Text>();
        r.FeedbackPrefab = feedback;
    }

    /// <summary>
    /// Child names take the row's name as a prefix, so "Ranking2" gets "Ranking2Rank",
    /// "Ranking2Name" and so on. The row is deactivated only after it is filled, so it stays hidden
    /// under an active leaderboard.
    /// </summary>
    private static UIRealTimeRankingElement RankingElement(string name, GameObject parent)
    {
        UIRealTimeRankingElement element = Add<UIRealTimeRankingElement>(name, parent);
        element.references.Rank = Add<Text>(name + "Rank", element.gameObject);
        element.references.Name = Add<Text>(name + "Name", element.gameObject);
        element.references.Percent = Add<Text>(name + "Percent", element.gameObject);
        element.references.BarShadow = Add<Image>(name + "BarShadow", element.gameObject);
        element.references.Bar = Add<Image>(name + "Bar", element.gameObject);
        element.gameObject.SetActive(false);
        return element;
    }

    /// <summary>
    /// Fills two alternative result layouts: WithoutCoins starts active and WithCoins starts
    /// hidden. The OK button sits beside both under GameOverContent.
    /// </summary>
    private static void BuildGameOver(UIManager.EditorReferences r, GameObject gameOver)
    {
        r.GameOver = gameOver;
        r.GameOverContent = Ui("GameOverContent", gameOver);
        // The chained assignment keeps a short local alias for the reference just stored.
        GameObject plain = r.WithoutCoins = Ui("WithoutCoins", r.GameOverContent);
        r.GameOverScoreText = Add<Text>("GameOverScoreText", plain);
        r.GameOverScoreShadowText = Add<Text>("GameOverScoreShadowText", plain);
        r.GameOverBestScoreText = Add<Text>("GameOverBestScoreText", plain);
        r.GameOverScoreBarContent = Ui("GameOverScoreBarContent", plain);
        r.GameOverScoreBarShadow = Add<Image>("GameOverScoreBarShadow", r.GameOverScoreBarContent);
        r.GameOverScoreBar = Add<Image>("GameOverScoreBar", r.GameOverScoreBarContent);
        r.GameOverScoreBar.gameObject.AddComponent<Shadow>();
        r.GameOverKillText = Add<Text>("GameOverKillText", plain);
        r.GameOverShadowKillText = Add<Text>("GameOverShadowKillText", plain);

        GameObject coins = r.WithCoins = Ui("WithCoins", r.GameOverContent, false);
        r.CoinsGameOverScoreText = Add<Text>("CoinsGameOverScoreText", coins);
        r.CoinsGameOverScoreShadowText = Add<Text>("CoinsGameOverScoreShadowText", coins);
        r.CoinsGameOverScoreTextRecap = Add<Text>("CoinsGameOverScoreTextRecap", coins);
        r.CoinsGameOverScoreBarContent = Ui("CoinsGameOverScoreBarContent", coins);
        r.CoinsGameOverScoreBarShadow = Add<Image>("CoinsGameOverScoreBarShadow", r.CoinsGameOverScoreBarContent);
        r.CoinsGameOverScoreBar = Add<Image>("CoinsGameOverScoreBar", r.CoinsGameOverScoreBarContent);
        r.CoinsGameOverScoreBar.gameObject.AddComponent<Shadow>();
        r.CoinsGameOverKillText = Add<Text>("CoinsGameOverKillText", coins);
        r.CoinsRewardScore = Add<Text>("CoinsRewardScore", coins);
        r.CoinsRewardKill = Add<Text>("CoinsRewardKill", coins);
        r.CoinsRewardTotal = Add<Text>("CoinsRewardTotal", coins);

        r.OkButton = Add<Button>("OkButton", r.GameOverContent);
        r.OkButtonImage = r.OkButton.gameObject.AddComponent<Image>();
        r.OkButtonText = Add<Text>("OkButtonText", r.OkButton.gameObject);
        r.OkButtonText.text = "OK";
    }

    /// <summary>
    /// Two achievement templates made as assets. The example needs 3 under the key Example and
    /// names skin BALL; Kingslayer needs 1 under its key and names STAR. Both ids exist in the
    /// catalogue built by BuildInventory.
    /// </summary>
    private static void BuildAchievements()
    {
        ExampleAchievement example = Asset("ExampleAchievement").AddComponent<ExampleAchievement>();
        example.keysToUse.Add(AchievementKeys.Example);
        example.objective = 3;
        example.unlockableSkinId = "BALL";
        example.description = "Trigger the example {X} times";
        example.hasProgression = true;
        Achievement kingslayer = Asset("KingslayerAchievement").AddComponent<Achievement>();
        kingslayer.keysToUse.Add(AchievementKeys.Kingslayer);
        kingslayer.objective = 1;
        kingslayer.unlockableSkinId = "STAR";
        kingslayer.description = "Kill the king";

        // AchievementManager is a root created after its templates, and it holds both of them in
        // this order.
        AchievementManager achievements = Root("AchievementManager").AddComponent<AchievementManager>();
        achievements.references.achievementPrefabs = new List<Achievement> { example, kingslayer };
    }

    /// <summary>
    /// Four skins. Their ids (CUBE, BALL, STAR, GEM) are what Commands.Convert passes to
    /// InventoryManager.GetSkin, so a command can name a skin by id. Only CUBE passes true for the
    /// first two constructor arguments.
    /// </summary>
    private static void BuildInventory(GameObject canvas)
    {
        SkinParameter catalogue = ScriptableObject.CreateInstance<SkinParameter>();
        catalogue.skins = new[]
        {
            new SkinParameter.Skin(true, true, "CUBE", SkinModel("CUBE", new Color(1, 1, 1)), Placeholder("CUBE icon"), 0, 0),
            new SkinParameter.Skin(false, false, "BALL", SkinModel("BALL", new Color(0.2f, 0.7f, 1f)), Placeholder("BALL icon"), 0.2f, 300),
            new SkinParameter.Skin(false, false, "STAR", SkinModel("STAR", new Color(1f, 0.85f, 0.1f)), Placeholder("STAR icon"), 0.4f, 100),
            new SkinParameter.Skin(false, false, "GEM", SkinModel("GEM", new Color(0.8f, 0.2f, 0.9f)), Placeholder("GEM icon"), 0.1f, 200),
        };

        GameObject go = Root("InventoryManager");
        InventoryManager inventory = go.AddComponent<InventoryManager>();
        inventory.SkinParameter = catalogue;
        // ExampleUnlocker shares the InventoryManager's object.
        inventory.Unlocker = go.AddComponent<ExampleUnlocker>();
        inventory.UseDefaultSkinUnlockHandler = true;
        inventory.UseDefaultSkinHelpHandler = true;
        inventory.SkinUnlockStartPosition = Vector3.zero;
        inventory.NotificationStartPosition = new Vector3(0, 300, 0);
        inventory.NotificationEndPosition = new Vector3(0, -100, 0);
        inventory.SkinHelpStartPosition = new Vector3(0, -1500, 0);
        inventory.SkinHelpEndPosition = Vector3.zero;
        // Both pop-ups are children of the canvas and are built hidden by PopUp.
        inventory.SkinUnlockPopUp = PopUp("SkinUnlockPopUp", "New skin unlocked!", canvas);
        inventory.SkinHelpPopUp = PopUp("SkinHelpPopUp", "Complete its achievement to unlock this skin", canvas);

        // Banner with an icon child and a text child, deactivated once filled.
        BasicUnlockNotification banner = Add<BasicUnlockNotification>("SkinUnlockNotification", canvas);
        banner.IconRenderer = Add<Image>("NotificationIcon", banner.gameObject);
        banner.Description = Add<Text>("NotificationText", banner.gameObject);
        banner.gameObject.SetActive(false);
        inventory.SkinUnlockNotification = banner;
    }

    /// <summary>
    /// Builds a BasicPopUp on its own UI child of the canvas. Its PopUp field points at that
    /// child's RectTransform, and it holds a title text and a close button. It is returned
    /// inactive.
    /// </summary>
    private static BasicPopUp PopUp(string name, string title, GameObject canvas)
    {
        BasicPopUp popUp = Add<BasicPopUp>(name, canvas);
        popUp.PopUp = popUp.GetComponent<RectTransform>();
        Add<Text>(name + "Title", popUp.gameObject).text = title;
        popUp.closeButton = Add<Button>(name + "Close", popUp.gameObject);
        popUp.gameObject.SetActive(false);
        return popUp;
    }

    /// <summary>
    /// A skin's model: a blank placeholder with a Skin component and one renderer.
    /// </summary>
    private static GameObject SkinModel(string id, Color color)
    {
        // Model template made through Asset, outside _roots.
        GameObject go = Asset(id + " model");
        Skin skin = go.AddComponent<Skin>();
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Reading renderer.material gives this renderer its own material instance, so the colour
        // does not touch a shared one.
        renderer.material.color = color;
        skin.Renderers.Add(renderer);
        // The trail and zone materials are copies of the coloured material, made after the colour
        // is set.
        skin.TrailMaterial = new Material(renderer.material);
        skin.ZoneMaterial = new Material(renderer.material);
        skin.TrailColor = color;
        skin.ZoneColor = color;
        // Scaled by 0.7 and 0.5 like the ColorManager palette, alpha included.
        skin.ZoneShadowColor = color * 0.7f;
        skin.ScoreColor = color * 0.5f;
        skin.ExplosionColor = color;
        return go;
    }

    /// <summary>
    /// Creates the play area, pathfinding and pool roots, the pooled templates, and the zone
    /// manager with its zone, player and IA templates.
    /// </summary>
    private static void BuildGameplay()
    {
        Root("Playground").AddComponent<Playground>().Radius = 50;
        Root("AstarPath").AddComponent<AstarPath>();

        PoolManager pool = Root("PoolManager").AddComponent<PoolManager>();
        GameObject trail = Asset("Trail");
        trail.tag = "TrailCollider";
        trail.AddComponent<TrailCollider>();
        trail.AddComponent<MeshRenderer>();
        BoxCollider trailBox = trail.AddComponent<BoxCollider>();
        trailBox.isTrigger = true;
        // Trigger box 0.6 by 0.5 by 1 on the trail template, which is tagged TrailCollider.
        trailBox.size = new Vector3(0.6f, 0.5f, 1);
        pool.references.TrailPrefab = trail;
        GameObject mask = Asset("TrailMask");
        mask.AddComponent<MeshRenderer>();
        pool.references.TrailMaskPrefab = mask;
        GameObject fx = Asset("DestroyFX");
        pool.references.DestroyFXPrefab = fx.AddComponent<ParticleSystem>();
        fx.AddComponent<ParticleSystemRenderer>();
        // AutoDesactive deactivates the effect Duration seconds (1 by default) after each Init,
        // which frees it for reuse.
        fx.AddComponent<AutoDesactive>();

        ZoneManager zones = Root("ZoneManager").AddComponent<ZoneManager>();
        // Three IAs and six names.
        zones.IANumber = 3;
        zones.IANames = new List<string> { "Ada", "Bob", "Cleo", "Dan", "Eve", "Finn" };
        zones.references.ZonePrefab = ZonePrefab();
        // The player and IA templates differ only in the IsIA flag and the IA component.
        zones.references.PlayerPrefab = PlayerPrefab(false);
        zones.references.IAPrefab = PlayerPrefab(true);
    }

    /// <summary>
    /// Zone template tagged "Zone". Its four mesh children (Shadow, Mask, Created, StartShadow)
    /// each get a renderer and a filter; the StartShadow child gives its renderer instead of its
    /// filter. Dot is a separate asset.
    /// </summary>
    private static Zone ZonePrefab()
    {
        GameObject go = Asset("Zone");
        go.tag = "Zone";
        Zone zone = go.AddComponent<Zone>();
        go.AddComponent<MeshFilter>();
        zone.Renderer = go.AddComponent<MeshRenderer>();
        zone.ShadowMesh = MeshChild("Shadow", go);
        zone.MaskMesh = MeshChild("Mask", go);
        zone.CreatedMesh = MeshChild("Created", go);
        zone.ShadowStartRenderer = MeshChild("StartShadow", go).GetComponent<MeshRenderer>();
        zone.Dot = Asset("Dot");
        return zone;
    }

    /// <summary>
    /// The renderer and filter share the child, and the filter is what is returned.
    /// </summary>
    private static MeshFilter MeshChild(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<MeshFilter>();
    }

    /// <summary>
    /// One template for both kinds of player. It has a 0.8 by 0.8 trigger box and a 2D trigger
    /// square from -0.3 to 0.3, so 0.6 wide. Name, crown and progress canvas are separate assets,
    /// each with its own FollowTarget.
    /// </summary>
    private static Player PlayerPrefab(bool ia)
    {
        GameObject go = Asset(ia ? "IA" : "Player");
        Player player = go.AddComponent<Player>();
        player.IsIA = ia;
        go.AddComponent<LineRenderer>();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.8f, 0.8f, 1);
        PolygonCollider2D trigger = go.AddComponent<PolygonCollider2D>();
        trigger.isTrigger = true;
        trigger.points = new[] { new Vector2(-0.3f, -0.3f), new Vector2(0.3f, -0.3f), new Vector2(0.3f, 0.3f), new Vector2(-0.3f, 0.3f) };
        go.AddComponent<TriggerFrom2D>();
        go.AddComponent<UseSkin>();
        if (ia)
        {
            go.AddComponent<IA>();
        }

        player.Shape = Child("Shape", go);
        player.Dot = Child("Dot", go);
        player.LineRendererForBurning = Child("BurningTrail", go).AddComponent<LineRenderer>();
        player.ZoneParticles = Child("ZoneParticles", go).AddComponent<ParticleSystem>();
        player.ZoneParticles.gameObject.AddComponent<ParticleSystemRenderer>();
        player.ChineseFont = ScriptableObject.CreateInstance<TMP_FontAsset>();

        player.PlayerNameObject = Asset("PlayerName");
        player.PlayerNameObject.AddComponent<TextMeshPro>();
        // The name follows at 1.5 above the target, and the progress canvas at 1.5 below; both sit
        // at z -1.
        player.PlayerNameObject.AddComponent<FollowTarget>().references.offset = new Vector3(0, 1.5f, -1);
        player.CrownPrefab = Asset("Crown");
        player.CrownPrefab.AddComponent<MeshRenderer>();
        player.CrownPrefab.AddComponent<FollowTarget>();
        ProgressCanvas progress = Asset("ProgressCanvas", typeof(RectTransform)).AddComponent<ProgressCanvas>();
        progress.gameObject.AddComponent<FollowTarget>().references.offset = new Vector3(0, -1.5f, -1);
        progress.references.LevelBar = Add<Image>("LevelBar", progress.gameObject);
        player.ProgressCanvasPrefab = progress;
        return player;
    }

    /// <summary>
    /// The demo menu starts visible, and the landscape and portrait layouts start hidden.
    /// </summary>
    private static void BuildDemo(GameObject canvas)
    {
        DemoManager demo = Root("DemoManager").AddComponent<DemoManager>();
        demo.menuContainer = Ui("DemoMenu", canvas);
        Add<Text>("DemoMenuText", demo.menuContainer).text = "Demo menu";
        demo.landscapeUI = Ui("LandscapeUI", canvas, false);
        Add<Text>("LandscapeText", demo.landscapeUI).text = "Landscape layout";
        demo.portraitUI = Ui("PortraitUI", canvas, false);
        Add<Text>("PortraitText", demo.portraitUI).text = "Portrait layout";
    }

    /// <summary>
    /// Created inactive and recorded, so the Awake methods wait until the loop at the end of Build
    /// activates the root.
    /// </summary>
    private static GameObject Root(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.SetActive(false);
        _roots.Add(go);
        return go;
    }

    /// <summary>
    /// Handed to Host.MarkAsset instead of _roots, so Build never activates it; it stays active as
    /// created.
    /// </summary>
    private static GameObject Asset(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        Host.MarkAsset(go);
        return go;
    }

    /// <summary>
    /// SetParent with false keeps local position and scale. Under an inactive root, an active child
    /// stays hidden until the root is activated.
    /// </summary>
    private static GameObject Child(string name, GameObject parent, bool active = true, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    private static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        // Every UI child gets a RectTransform when it is created.
        return Child(name, parent, active, typeof(RectTransform));
    }

    /// <summary>
    /// The child is always created active. Callers deactivate it afterwards where needed, as
    /// RankingElement and PopUp do.
    /// </summary>
    private static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Ui(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Missing art: a blank picture with a name.
    /// </summary>
    private static Sprite Placeholder(string name)
    {
        // A 1x1 texture with a full rect and a centred pivot. PrintScreen shows it as "picture
        // 1x1", or by its name, such as "CUBE icon", on an object whose name contains "Icon".
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
