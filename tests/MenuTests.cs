/*
 * Checks the menus and screens by running commands through TestGame, reading the screen text with
 * Shows and the managers' state, and restarting with keepSave to test what the save folder keeps.
 * Round plays a round from the home screen, optionally steering a land-claiming loop, and EndRound
 * kills the local player and refuses the revive so the game-over screen follows; most tests wait 5
 * s after it to get home. OpenWardrobe and Slot read the one SkinList's slots. The later tests
 * check achievement data, map unlocks, the screenshot collection, the demo layouts and the
 * settings bar.
 */
using System.IO;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus and screens (jobs J1, J2, J9-J16), then the rules they rest on.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Properties, not fields: each read goes through the current instance.
    /// </summary>
    private static InventoryManager Inventory => InventoryManager.instance;
    private static UIManager.EditorReferences Ui => UIManager.Instance.references;

    /// <summary>
    /// Plays a round from the home screen (IA off), optionally steering a loop that claims land, and
    /// ends it by refusing the revive: the game-over screen shows.
    /// </summary>
    private static void Round(Commands c, bool claimLand = false)
    {
        c.Run("set ZoneManager.IANumber 0");
        c.Run("call GameManager.Play");
        c.Run("wait 1.5");
        if (claimLand)
        {
            // Towards the arena's centre first, so the loop stays inside it.
            Vector3 p = ZoneManager.instance.GetPlayerByID(1).transform.position;
            // h and v point towards the arena's centre: a player at x > 0 goes left first.
            int h = p.x > 0 ? -1 : 1, v = p.y > 0 ? -1 : 1;
            c.Run($"stick {h} 0");
            c.Run("wait 1.4");
            c.Run($"stick 0 {v}");
            c.Run("wait 0.8");
            c.Run($"stick {-h} 0");
            c.Run("wait 1.4");
            c.Run($"stick 0 {-v}");
            // 1.6 s down against 0.8 s up brings the player back into its zone.
            c.Run("wait 1.6");
        }
        EndRound(c);
    }

    private static void EndRound(Commands c)
    {
        // ID 1 is the local player.
        ZoneManager.instance.GetPlayerByID(1).Die();
        c.Run("wait 1.2");
        c.Run("call RVPanel.Refuse");
        c.Run("wait 1");
    }

    private static string Shows(Commands c, params string[] lines)
    {
        // The screen is returned so callers can check what it lacks.
        string screen = TestGame.Screen(c);
        foreach (string line in lines)
        {
            Assert.Contains(line, screen);
        }
        return screen;
    }

    /// <summary>
    /// Opens the wardrobe; its slots' skins in order.
    /// </summary>
    private static string OpenWardrobe(Commands c)
    {
        c.Run("call UIManager.ShowSkins");
        c.Run("wait 0.1");
        // Slot skin ids in list order, joined by spaces.
        return string.Join(" ", Host.All<SkinList>().Single().List.Select(s => s.skin.id));
    }

    private static SkinSlot Slot(string id) => Host.All<SkinList>().Single().List.Single(s => s.skin.id == id);

    [Fact]
    public void HomeScreenShowsTheSavedBestNameSkinMapAndCoins()
    {
        Commands c = TestGame.Start();
        c.Run("call GameManager.SetBestScore 50");
        c.Run("call GameManager.AddCoins 30");
        c.Run("call InventoryManager.UnlockSkin STAR");
        c.Run("call InventoryManager.UseSkin STAR");

        c = TestGame.Start(keepSave: true);
        c.Run("set GameManager.EnableCoins true");
        c.Run("call UIManager.Home");
        c.Run("wait 0.5");
        // 0.5 s after Home the model stands at 25 degrees and at 1 s at 50: it turns at 50 degrees
        // per second.
        Shows(c, "BestScoreText: 50.00%", "BestBar: fill 0.56", "NameField: [PLAYER]", "MapIcon: Map 1",
            "STAR model(Clone): turning, at 25 degrees", "CoinsCounter: 30");
        c.Run("wait 0.5");
        Shows(c, "STAR model(Clone): turning, at 50 degrees");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PlayerNameIsKeptAcrossStartsAndTheCheatCodeUnlocksSkins()
    {
        Commands c = TestGame.Start();
        // A normal name leaves UnlockSkins off; the UNLOCKALL name turns it on.
        c.Run("call UIManager.SetPlayerName Ann");
        Assert.False(GameManager.instance.UnlockSkins);

        c = TestGame.Start(keepSave: true);
        Shows(c, "NameField: [Ann]");
        c.Run("call UIManager.SetPlayerName UNLOCKALL");
        Assert.True(GameManager.instance.UnlockSkins);
    }

    [Fact]
    public void EmptyNameFallsBackToThePlayerPhrase()
    {
        Commands c = TestGame.Start();
        c.Run("call UIManager.SetPlayerName Ann");
        // The phrase changes after a name is set; an empty edit then shows and saves the localized
        // PLAYER text.
        LeanLocalization.Phrases["PLAYER"] = "JOUEUR";
        c.Run("call UIManager.EndEditPlayerName \"\"");
        Shows(c, "NameField: [JOUEUR]");

        c = TestGame.Start(keepSave: true);
        Shows(c, "NameField: [JOUEUR]");
    }

    [Fact]
    public void GameOverRewardsCoinsForScoreAndKillsAndAddsThemToTheCounter()
    {
        Commands c = TestGame.Start();
        c.Run("set GameManager.EnableCoins true");
        c.Run("call GameManager.AddCoins 10");
        c.Run("set ZoneManager.IANumber 0");
        c.Run("call GameManager.Play");
        c.Run("wait 1.5");
        // Two kills set directly, without playing them.
        ZoneManager.instance.GetPlayerByID(1).KillCount = 2;
        EndRound(c);
        // 4.00% pays 4 coins and 2 kills 20, 24 in all; after 5 s the counter shows 10 + 24 = 34.
        Shows(c, "CoinsGameOverScoreText: 4.00%", "CoinsGameOverKillText: 2", "CoinsRewardScore: 4",
            "CoinsRewardKill: 20", "CoinsRewardTotal: 24");
        c.Run("wait 5");
        Shows(c, "CoinsCounter: 34");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WardrobeEquipsAnOwnedSkinWithItsTickAndHomeDisplay()
    {
        Commands c = TestGame.Start();
        c.Run("call InventoryManager.UnlockSkin STAR");
        c.Run("call BasicPopUp.Close");
        OpenWardrobe(c);
        // Two of four owned: the default CUBE and STAR.
        Shows(c, "SkinProgressText: 2 / 4", "SkinProgressBar: fill 0.50");
        Assert.True(Slot("CUBE").Tick.activeSelf);

        Slot("STAR").UseSkin();
        // The tick moves: only STAR's slot shows it.
        Assert.Equal(new[] { false, true, false, false }, Host.All<SkinList>().Single().List.Select(s => s.Tick.activeSelf));
        c.Run("call UIManager.HideSkin");
        c.Run("wait 0.1");
        string screen = Shows(c, "STAR model(Clone): turning");
        Assert.DoesNotContain("CUBE model", screen);

        // The wardrobe's model effects: darkened while locked, then its own or a given colour.
        Skin skin = Ui.SkinContainer.transform.GetChild(0).GetComponent<Skin>();
        Material own = skin.Renderers[0].material;
        // The skin's own materials are recorded first, so Recolor can put them back after Darken
        // swaps in LockedSkinMaterial.
        skin.RegisterMaterials();
        skin.Darken();
        Assert.Same(Ui.LockedSkinMaterial, skin.Renderers[0].material);
        skin.Recolor();
        Assert.Same(own, skin.Renderers[0].material);
        skin.SetColor(new Color(1, 0, 0));
        Assert.Equal(new Color(1, 0, 0), skin.Renderers[0].material.color);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WardrobeListsOwnedSkinsFirstAndByPriceWithCoins()
    {
        Commands c = TestGame.Start();
        c.Run("call InventoryManager.UnlockSkin BALL");
        c.Run("call InventoryManager.UnlockSkin GEM");
        // Owned skins come before the locked STAR.
        Assert.Equal("CUBE BALL GEM STAR", OpenWardrobe(c));

        c.Run("call UIManager.HideSkin");
        c.Run("set GameManager.EnableCoins true");
        // With coins on the owned skins order by price, putting GEM before BALL.
        Assert.Equal("CUBE GEM BALL STAR", OpenWardrobe(c));
    }

    [Fact]
    public void LockedSkinIsRefusedUnlessSkinsAreUnlocked()
    {
        Commands c = TestGame.Start();
        OpenWardrobe(c);
        // A locked skin is refused: CUBE stays and BALL gets no tick.
        Slot("BALL").UseSkin();
        Assert.Equal("CUBE", Inventory.GetCurrentSkin().id);
        Assert.False(Slot("BALL").Tick.activeSelf);

        c.Run("set GameManager.UnlockSkins true");
        Slot("BALL").UseSkin();
        Assert.Equal("BALL", Inventory.GetCurrentSkin().id);
        Assert.True(Slot("BALL").Tick.activeSelf);
    }

    [Fact]
    public void UnlockPopUpShowsTheSkinOnTheMenuAndHelpPopUpSlidesInAndOut()
    {
        Commands c = TestGame.Start();
        c.Run("call InventoryManager.UnlockSkin STAR");
        // Outside play, an unlock opens the pop-up with the skin's turning model.
        Shows(c, "SkinUnlockPopUpTitle: New skin unlocked!", "STAR model(Clone): turning");
        c.Run("call BasicPopUp.Close");
        c.Run("wait 0.1");
        string screen = TestGame.Screen(c);
        Assert.DoesNotContain("SkinUnlockPopUpTitle", screen);
        Assert.DoesNotContain("STAR model", screen);

        // The help pop-up slides: at rest on screen it sits at the origin, hidden it waits 1500
        // below.
        RectTransform help = Inventory.SkinHelpPopUp.GetComponent<RectTransform>();
        c.Run("call InventoryManager.SkinHelp BALL");
        c.Run("wait 0.4");
        Shows(c, "SkinHelpPopUpTitle: Complete its achievement", "BALL model(Clone): turning");
        Assert.Equal(Vector2.zero, help.anchoredPosition);
        c.Run("call InventoryManager.HideHelpPopUp");
        c.Run("wait 0.4");
        Assert.False(help.gameObject.activeSelf);
        Assert.Equal(new Vector2(0, -1500), help.anchoredPosition);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UnlockWhileAPopUpShowsWaitsForItsClose()
    {
        Commands c = TestGame.Start();
        c.Run("call InventoryManager.UnlockSkin STAR");
        c.Run("call InventoryManager.UnlockSkin GEM");
        c.Run("call InventoryManager.UnlockSkin BALL");
        // Three unlocks at once queue: only STAR shows until its close.
        Assert.DoesNotContain("GEM model", Shows(c, "STAR model(Clone): turning"));
        Assert.Equal(Vector2.zero, Inventory.SkinUnlockPopUp.GetComponent<RectTransform>().anchoredPosition);
        // The close button's onClick is invoked directly, as a tap would.
        Inventory.SkinUnlockPopUp.closeButton.onClick.Invoke();
        c.Run("wait 0.1");
        Assert.DoesNotContain("STAR model", Shows(c, "SkinUnlockPopUpTitle", "GEM model(Clone): turning"));
        Inventory.SkinUnlockPopUp.closeButton.onClick.Invoke();
        c.Run("wait 0.1");
        Assert.DoesNotContain("GEM model", Shows(c, "SkinUnlockPopUpTitle", "BALL model(Clone): turning"));
        Inventory.SkinUnlockPopUp.closeButton.onClick.Invoke();
        // The last close leaves the pop-up hidden.
        Assert.False(Inventory.SkinUnlockPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void UnlocksDuringPlayShowQueuedBannersThenPopUpsOnTheMenu()
    {
        Commands c = TestGame.Start();
        c.Run("set ZoneManager.IANumber 0");
        c.Run("call GameManager.Play");
        // During play unlocks show as banners, not the pop-up.
        c.Run("call InventoryManager.UnlockSkin STAR");
        c.Run("call InventoryManager.UnlockSkin GEM"); // no achievement unlocks it
        c.Run("call InventoryManager.UnlockSkin BALL");
        Assert.DoesNotContain("SkinUnlockPopUpTitle", Shows(c, "NotificationIcon: STAR icon", "NotificationText: Kill the king"));
        // Each banner stays about 2.7 s before the next replaces it.
        c.Run("wait 2.7");
        Assert.DoesNotContain("Kill the king", Shows(c, "NotificationIcon: GEM icon"));
        c.Run("wait 2.7");
        Shows(c, "NotificationIcon: BALL icon", "NotificationText: Trigger the example");

        EndRound(c);
        c.Run("wait 5");
        // Back home, the queued unlocks show as pop-ups one by one.
        Shows(c, "SkinUnlockPopUpTitle", "STAR model(Clone): turning");
        c.Run("call BasicPopUp.Close");
        c.Run("wait 0.1");
        Shows(c, "SkinUnlockPopUpTitle", "GEM model(Clone): turning");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DemoTriggersProgressTheExampleAchievementUntilItUnlocksItsSkin()
    {
        Commands c = TestGame.Start();
        // BALL's achievement needs the example trigger 3 times.
        Achievement example = AchievementManager.instance.GetAchievementForSkin("BALL");
        Assert.Equal("Trigger the example 3 times", example.GetDescription());
        c.Run("call DemoManager.TriggerAchievement");
        c.Run("call DemoManager.TriggerAchievement");
        // Two of three triggers: 2/3, and no skin yet.
        Assert.Equal(2 / 3f, example.GetPercent(), 3);
        Assert.False(Inventory.HasSkin("BALL"));

        c.Run("call DemoManager.TriggerAchievement");
        Assert.True(example.IsValidated());
        Assert.True(Inventory.HasSkin("BALL"));
        Shows(c, "SkinUnlockPopUpTitle", "BALL model(Clone): turning");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PersistentDataKeepsTheBestAndTemporaryDataShadowsItForARound()
    {
        Commands c = TestGame.Start();
        AchievementManager data = AchievementManager.instance;
        // Persistent data keeps the larger value, so 1 after 2 leaves 2; a false third argument
        // writes 1 anyway.
        data.SetPersistentData(AchievementKeys.Example, 2);
        data.SetPersistentData(AchievementKeys.Example, 1);
        Assert.Equal(2, data.GetData(AchievementKeys.Example));
        data.SetPersistentData(AchievementKeys.Example, 1, false);
        Assert.Equal(1, data.GetData(AchievementKeys.Example));

        // Temporary data shadows the persistent value; reaching 3 validates BALL's achievement.
        data.SetTemporaryData(AchievementKeys.Example, 3);
        Assert.Equal(3, data.GetData(AchievementKeys.Example));
        Assert.True(Inventory.HasSkin("BALL"));
        c.Run("call GameManager.Play");
        // Play drops the temporary value, leaving the persistent 1.
        Assert.Equal(1, data.GetData(AchievementKeys.Example));
    }

    [Fact]
    public void AchievementValidatesOnceAcrossEventsAndStarts()
    {
        Commands c = TestGame.Start();
        // Kingslayer at 1 validates STAR's achievement and opens its pop-up.
        AchievementManager.instance.SetTemporaryData(AchievementKeys.Kingslayer, 1);
        Assert.True(Inventory.SkinUnlockPopUp.gameObject.activeSelf);
        c.Run("call BasicPopUp.Close");
        // Once validated, the achievement stays validated: no second pop-up, even after a restart
        // with the save.
        AchievementManager.instance.SetTemporaryData(AchievementKeys.Kingslayer, 1);
        Assert.False(Inventory.SkinUnlockPopUp.gameObject.activeSelf);

        TestGame.Start(keepSave: true);
        AchievementManager.instance.SetTemporaryData(AchievementKeys.Kingslayer, 1);
        Assert.False(Inventory.SkinUnlockPopUp.gameObject.activeSelf);
        Assert.True(Inventory.HasSkin("STAR"));
    }

    [Fact]
    public void RoundOver25PercentUnlocksTheNextMapWhichClosingThePopUpSelects()
    {
        Commands c = TestGame.Start();
        // A small arena: the starting zone alone covers about 31% of it.
        c.Run("set Playground.Radius 18");
        Round(c);
        c.Run("wait 5");
        // The radius-18 arena is about 1018, so the zone's 314 is near 31%: over 25%, Map 2
        // unlocks while Map 1 is still selected.
        Shows(c, "MapUnlockText: New map unlocked!", "MapUnlockIcon: Map 2", "MapIcon: Map 1");
        c.Run("wait 0.4");
        // Hiding the unlock pop-up selects Map 2.
        c.Run("call UIManager.HideMapUnlock");
        c.Run("wait 0.4");
        Assert.DoesNotContain("MapUnlockText", Shows(c, "MapIcon: Map 2"));

        c = TestGame.Start(keepSave: true);
        c.Run("call UIManager.ShowLevelList");
        string screen = Shows(c, "MapIcon: Map 2", "LevelBest: 30.");
        // Only one locked map remains.
        Assert.Single(screen.Split('\n'), l => l.Contains("LevelLockText"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MapUnlocksWhenThePreviousBestFirstReaches25Percent()
    {
        Commands c = TestGame.Start();
        LevelManager levels = LevelManager.Instance;
        // 24.99 falls short of 25: nothing unlocks.
        c.Run("call LevelManager.SetLevelScore 24.99");
        c.Run("call UIManager.ShowLevelList");
        Assert.Null(levels.NextLevel);
        Assert.Equal(2, TestGame.Screen(c).Split('\n').Count(l => l.Contains("LevelLockText")));

        c.Run("call LevelManager.SetLevelScore 25");
        c.Run("call UIManager.ShowLevelList");
        // Exactly 25 unlocks the second map.
        Assert.Same(levels.Levels[1], levels.NextLevel);
        Assert.Single(TestGame.Screen(c).Split('\n'), l => l.Contains("LevelLockText"));

        // The home screen shows the pop-up; a later best on the same map unlocks nothing more.
        c.Run("call UIManager.Home");
        c.Run("call LevelManager.SetLevelScore 40");
        c.Run("call LevelManager.SetLevelScore 30");
        Assert.Null(levels.NextLevel);
        // The best stays 40: the later 30 does not lower it.
        Assert.Equal(40, levels.GetBestForLevel(0));
    }

    [Fact]
    public void RoundsThatClaimLandFillTheCollectionNewestFirstUpToItsLimit()
    {
        Commands c = TestGame.Start();
        // The collection keeps at most 2 pictures.
        c.Run("set UIManager.MaxScreenshotNumber 2");
        Round(c);
        c.Run("wait 5");
        string folder = Path.Combine(TestGame.SaveFolder, "screenshots");
        // A round with no land claimed saves no picture.
        Assert.False(Directory.Exists(folder));

        // Each round on another screen size: its picture gets its own size and name (names carry
        // only the second).
        foreach (int width in new[] { 1080, 800, 600 })
        {
            Screen.width = width;
            Round(c, claimLand: true);
            // Pictures are half the screen width: 1080 gives screen_540x, 800 gives 400 and 600
            // gives 300.
            Assert.Single(Directory.GetFiles(folder, $"screen_{width / 2}x*.png"));
            c.Run("wait 5");
        }
        c.Run("call UIManager.ShowPokedex");
        Texture2D[] pictures = Ui.PokedexContent.Cast<Transform>()
            .Select(t => t.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite.texture).ToArray();
        // The limit of 2 drops the oldest, leaving the 600 and 800 rounds, newest first.
        Assert.Equal(new[] { 300, 400 }, pictures.Select(t => t.width));
        Assert.Equal(2, Directory.GetFiles(folder).Length);
        // Closing the collection frees its pictures.
        c.Run("call UIManager.HidePokedex");
        c.Run("wait 0.04");
        // Freed textures compare as false.
        Assert.All(pictures, picture => Assert.False(picture));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DemoShowsOneLayoutInsteadOfTheMenu()
    {
        Commands c = TestGame.Start();
        // The landscape layout hides the demo menu.
        c.Run("call DemoManager.ShowLandscapeUI true");
        Assert.DoesNotContain("DemoMenuText", Shows(c, "LandscapeText"));
        c.Run("call DemoManager.ShowLandscapeUI false");
        c.Run("call DemoManager.ShowPortraitUI true");
        string screen = Shows(c, "PortraitText");
        Assert.DoesNotContain("LandscapeText", screen);
        Assert.DoesNotContain("DemoMenuText", screen);
    }

    [Fact]
    public void PolicyButtonFollowsConsentAndSettingsCloseWhenARoundStarts()
    {
        SettingsBar.EditorReferences settings;
        try
        {
            // With the consent flag off the policy button is off; finally restores the flag for
            // the tests after.
            VoodooSauce.GdprApplies = false;
            TestGame.Start();
            settings = Ui.SettingsBar.references;
            Assert.False(settings.PolicyButton.interactable);
            Assert.False(settings.PolicyImage.enabled);
        }
        finally
        {
            VoodooSauce.GdprApplies = true;
        }

        Commands c = TestGame.Start();
        settings = Ui.SettingsBar.references;
        Assert.True(settings.PolicyButton.interactable);
        Assert.True(settings.PolicyImage.enabled);
        // Starting a round closes an open settings panel.
        settings.SettingsPanel.SetActive(true);
        Shows(c, "SettingsText: Settings");
        c.Run("call GameManager.Play");
        Assert.False(settings.SettingsPanel.activeSelf);
    }
}
