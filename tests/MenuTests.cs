/*
 * Tests for the menus and shop, one class per job, each test on its own save folder through
 * GameTest. Purchases are steered through Unibiller: PayNextPurchase pays the next one, the
 * UNIBILL_ANSWER variable picks an unpaid outcome, and with neither the purchase fails within a
 * second. Start() inside a test is a restart on the same saves, used to check what persists and to
 * count sessions. Time passes only through Wait, which runs engine frames.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Job 6: purchases and restore.
public class PurchaseTests : GameTest {
    static TransactionManager Shop {
        get { return TransactionManager.Instance; }
    }

    /// <summary>
    /// First shown popup of the given type, or null; checking by type keeps asserts independent of
    /// the popups' order in purchasePopups.
    /// </summary>
    static TransactionManager.PurchasePopup Shown(TransactionManager.PopupType type) {
        return Shop.purchasePopups.FirstOrDefault(p => p.root.activeSelf && p.type == type);
    }

    /// <summary>
    /// One character per world, "1" when its play button shows: "101" means the first and third
    /// worlds are open and the second is shut.
    /// </summary>
    static string OpenWorlds() {
        return string.Concat(Find<Menu3D_WorldSelect>("WorldSelect").worldInfos.Select(w => w.playButton.activeSelf ? "1" : "0"));
    }

    [Fact]
    public void UnpaidRemoveAdsWaitsThenFailsAndEscapeClosesIt() {
        // Neither PayNextPurchase nor UNIBILL_ANSWER is set (Start clears the variable), so this
        // purchase goes unpaid.
        Find<Menu3D_MainMenu>("MainMenu").OnClickRemoveAds();
        Assert.NotNull(Shown(TransactionManager.PopupType.Initiating));
        Wait(1f);
        Assert.Null(Shown(TransactionManager.PopupType.Initiating));
        Assert.NotNull(Shown(TransactionManager.PopupType.Failed));

        // Escape closes the failed popup; nothing was delivered, so premium stays off and the
        // remove-ads button stays.
        Engine.PressEscape();
        Wait(1f);
        Assert.False(Shop.popupActive);
        Assert.False(Game.premiumPurchased);
        Assert.True(Find<Menu3D_MainMenu>("MainMenu").removeAdsButton.activeSelf);
    }

    [Fact]
    public void EscapeLeavesTheWaitingPopupOpen() {
        // In JoinTests the "none" answer only fails after about 45.6 seconds, far past the two
        // waited here, so Escape must leave the Initiating popup open.
        Environment.SetEnvironmentVariable("UNIBILL_ANSWER", "none");
        Shop.InitiatePurchase(Shop.uniqueID + "premium");
        Wait(1f);
        Engine.PressEscape();
        Wait(1f);
        Assert.NotNull(Shown(TransactionManager.PopupType.Initiating));
    }

    [Theory]
    [InlineData("premium", "Ads are removed.", true, "100")]
    [InlineData("unlockallworlds", "All worlds are unlocked and ads are removed.", true, "111")]
    [InlineData("world3", "World 3 is unlocked.", false, "101")]
    [InlineData("solutions15", "You now have 15 solutions.", false, "100")]
    public void PaidPurchaseDeliversWithItsText(string product, string description, bool premium, string openWorlds) {
        // Rows: premium only, all worlds plus premium, one world ("101": the third opens, the
        // second stays shut), and a solution pack that touches neither; every paid one marks a
        // paying user.
        Unibiller.PayNextPurchase();
        Shop.InitiatePurchase(Shop.uniqueID + product);
        Wait(1f);

        Purchase_TransactionSuccessful popup = Shown(TransactionManager.PopupType.Successful).transactionSuccessful;
        Assert.Equal("Thank You!", popup.title.text);
        Assert.Equal(description, popup.description.text);
        Assert.Equal(premium, Game.premiumPurchased);
        Assert.Equal(openWorlds, OpenWorlds());
        Assert.True(Game.payingUser);
    }

    [Fact]
    public void PaidPremiumHidesRemoveAdsAndEndsTheWaits() {
        Game.UnlockWorld(1, false);
        Unibiller.PayNextPurchase();
        // Nothing waits between this click and the asserts, so the paid premium has to take effect
        // within the click itself.
        Find<Menu3D_LevelSelect>("LevelSelect").OnClickRemoveAds();

        Assert.False(Find<Menu3D_MainMenu>("MainMenu").removeAdsButton.activeSelf);
        Assert.False(Find<Menu3D_LevelSelect>("LevelSelect").removeAdsButton.activeSelf);
        Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
        Start();
        Assert.False(Find<Menu3D_MainMenu>("MainMenu").removeAdsButton.activeSelf);
    }

    [Fact]
    public void PaidSolutionPackCreditsAndOpensSolutionSteps() {
        // The pack is bought while a level is running; the asserts expect a credit of 5 and the
        // SolutionSteps popup showing "5" in its first inventory label.
        PlayLevel(0, 3);
        Unibiller.PayNextPurchase();
        Shop.InitiatePurchase(Shop.uniqueID + "solutions5");
        Wait(1f);

        Assert.Equal(5f, Unibiller.GetCurrencyBalance("solutions"));
        Assert.Equal("SolutionSteps", OpenPopup());
        Assert.Equal("5", Find<Popup_SolutionSteps>("SolutionSteps").solutionInventory[0].text);
    }

    [Fact]
    public void OwnedItemBoughtAgainIsDeliveredWithoutPaying() {
        Unibiller.PayNextPurchase();
        Shop.InitiatePurchase(Shop.uniqueID + "premium");
        Game.premiumPurchased = false;
        Wait(1f);
        Engine.PressEscape();
        Wait(1f);

        // This second InitiatePurchase comes without PayNextPurchase, yet the test expects it to
        // succeed because the item is already owned.
        Shop.InitiatePurchase(Shop.uniqueID + "premium");
        Wait(1f);
        Assert.NotNull(Shown(TransactionManager.PopupType.Successful));
        Assert.True(Game.premiumPurchased);
    }

    [Fact]
    public void RestoreBringsBackABoughtWorld() {
        Unibiller.PayNextPurchase();
        Shop.InitiatePurchase(Shop.uniqueID + "world2");
        // Clearing the world and the paying flag means the restore has to set both again; "110"
        // then means worlds one and two are open.
        Game.worlds[1].unlocked = false;
        Game.payingUser = false;
        Wait(1f);
        Engine.PressEscape();
        Wait(1f);

        Find<Menu3D_Options>("Options").OnClickRestorePurchases();
        Wait(1f);
        Purchase_TransactionSuccessful popup = Shown(TransactionManager.PopupType.Successful).transactionSuccessful;
        Assert.Equal("Purchases Restored", popup.title.text);
        Assert.Equal("Your earlier purchases are back.", popup.description.text);
        Assert.Equal("110", OpenWorlds());
        Assert.True(Game.payingUser);
    }
}

// Job 7: the rate prompt.
public class RateTests : GameTest {
    /// <summary>
    /// The constructor already started session one, so n sessions take n - 1 more Start calls:
    /// StartSessions(3) restarts twice.
    /// </summary>
    void StartSessions(int sessions) {
        for (int i = 1; i < sessions; i++) {
            Start();
        }
    }

    [Fact]
    public void MainMenuOffersRatingFromTheThirdSessionUntilRated() {
        // After the constructor's first session this is the second, which must not offer rating;
        // the next Start is the third, which must.
        Start();
        Assert.False(Find<Animator>("RateButton").GetBool("active"));
        Start();
        Assert.True(Find<Animator>("RateButton").GetBool("active"));

        Find<Menu3D_MainMenu>("MainMenu").OnClickRate();
        Assert.False(Find<Animator>("RateButton").GetBool("active"));
        Start();
        Assert.False(Find<Animator>("RateButton").GetBool("active"));
    }

    [Theory]
    [InlineData(3, 3, -1, "RateMyGame")]
    [InlineData(3, 3, 1, null)]
    [InlineData(3, 2, -1, null)]
    [InlineData(2, 3, -1, null)]
    public void LevelUnlockOffersRatingOnlyPastTheRateTime(int sessions, int level, int hours, string popup) {
        // Only the first row, with three sessions, level index 3 and a rate time an hour past,
        // opens RateMyGame; each other row changes one of these and expects no popup.
        StartSessions(sessions);
        Game.rateTime = DateTime.UtcNow.AddHours(hours);
        Game.premiumPurchased = true;
        Game.UnlockWorld(1, false);
        Game.currentWorldID = "World_02";
        Game.currentLevelID = Game.worlds[1].levels[level].levelID;
        Game.LevelCompleted(1, 100, false);
        Wait(1f);

        Assert.Equal(popup, OpenPopup());
    }

    [Theory]
    [InlineData("OnClickLater", false)]
    [InlineData("OnClickNoThanks", true)]
    [InlineData("OnClickRateNow", true)]
    public void RatePromptChoices(string choice, bool stopped) {
        StartSessions(3);
        Game.rateTime = DateTime.UtcNow.AddHours(-1);
        UIManager.Instance.PopIn("RateMyGame");
        Wait(1f);
        Tap("RateMyGame", choice);
        Wait(1f);
        Assert.Null(OpenPopup());

        Start();
        Assert.False(Game.ShouldShowRateOnLevelComplete());
        Assert.Equal(!stopped, Game.ShouldShowRateInMainMenu());
        // Later (stopped false) pushes rateTime at least about 23 hours ahead and keeps the
        // main-menu offer; No Thanks and Rate Now leave it under 23 hours ahead and end the offer.
        Assert.Equal(stopped, Game.rateTime < DateTime.UtcNow.AddHours(23));
    }

    [Fact]
    public void VersionUpdateStartsTheRatePromptOver() {
        StartSessions(3);
        // Marks this version rated and sets the stored version to 1.0, so the next Start runs as
        // the first session of a new version.
        Game.hasRatedThisVersion = true;
        Game.currentGameVersion = 1.0f;
        Start();

        Assert.Equal(1, Game.versionSessionCount);
        Assert.False(Game.hasRatedThisVersion);
        Assert.True(Game.rateTime > DateTime.UtcNow.AddHours(23));
        Assert.False(Game.ShouldShowRateInMainMenu());
        // Two more starts bring the version's session count to 3, where the main menu offers
        // rating again.
        StartSessions(3);
        Assert.True(Game.ShouldShowRateInMainMenu());
    }
}

// Job 8: the main menu; back and Escape on every screen (jobs 8 to 11).
public class MainMenuTests : GameTest {
    [Theory]
    [InlineData("OnClickPlay", "WorldSelect")]
    [InlineData("OnClickOptions", "Options")]
    public void MainMenuButtonsMoveTheBackground(string button, string position) {
        // Right after the tap the background is still moving; it has to settle on the new position
        // within a second.
        Tap("MainMenu", button);
        Assert.True(Game.backgroundManager.movingToTarget);
        Wait(1f);

        Assert.Equal(position, Game.backgroundManager.activePositionName);
        Assert.False(Game.backgroundManager.movingToTarget);
    }

    [Fact]
    public void SignInButtonsFollowTheService() {
        Menu3D_MainMenu menu = Find<Menu3D_MainMenu>("MainMenu");
        // Each click flips the sign-in state: afterwards the sign-in button shows only if the user
        // was signed in before; two rounds check both directions.
        for (int i = 0; i < 2; i++) {
            bool signedIn = PlayGamesPlatform.Instance.IsAuthenticated();
            menu.OnClickGooglePlus();
            Wait(0.1f);
            Assert.Equal(signedIn, menu.googlePlusSignIn.activeSelf);
            Assert.Equal(!signedIn, menu.googlePlusSignOut.activeSelf);
        }
    }

    [Theory]
    [InlineData("MainMenu", "OnClickRemoveAds")]
    [InlineData("LevelSelect", "OnClickRemoveAds")]
    [InlineData("Options", "OnClickRestorePurchases")]
    [InlineData("Options", "OnClickMoreGames")]
    public void OfflineButtonsAskToCheckTheConnection(string screen, string button) {
        // Offline, every one of these buttons must open CheckConnection and start no purchase
        // popup.
        Find<InternetReachabilityVerifier>("InternetReachabilityVerifier").status = InternetReachabilityVerifier.Status.Offline;
        Tap(screen, button);
        Wait(1f);

        Assert.Equal("CheckConnection", OpenPopup());
        Assert.False(TransactionManager.Instance.popupActive);
    }

    [Fact]
    public void EscapeAsksToQuitStayClosesLeaveQuits() {
        bool quit = false;
        // Application.quitting is static, so the handler is removed in finally to keep it from
        // firing in later tests.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        try {
            Engine.PressEscape();
            Wait(1f);
            Assert.Equal("ReallyQuit", OpenPopup());
            Find<Popup_ReallyQuit>("ReallyQuit").ClickedStay();
            Wait(1f);
            Assert.Null(OpenPopup());
            Assert.False(quit);

            Engine.PressEscape();
            Wait(1f);
            Find<Popup_ReallyQuit>("ReallyQuit").ClickedLeave();
            Assert.True(quit);
        } finally {
            Application.quitting -= onQuit;
        }
    }

    [Theory]
    [InlineData("Options", "MainMenu")]
    [InlineData("WorldSelect", "MainMenu")]
    [InlineData("LevelSelect", "WorldSelect")]
    public void EscapeGoesBackOneScreen(string screen, string back) {
        Game.backgroundManager.TeleportToPosition(screen);
        Engine.PressEscape();
        Wait(1f);

        Assert.Equal(back, Game.backgroundManager.activePositionName);
        Assert.Null(OpenPopup());
    }
}

// Job 9: options.
public class OptionsTests : GameTest {
    [Fact]
    public void SoundAndMusicTogglesReachMasterAudioAndSurviveARestart() {
        Menu3D_Options options = Find<Menu3D_Options>("Options");
        options.OnClickSoundToggle();
        options.OnClickMusicToggle();
        Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
        Assert.True(MasterAudio.PlaylistsMuted);

        // After a restart both off images and the mute must come back from the saves, and the
        // music toggle must still work from there.
        Start();
        options = Find<Menu3D_Options>("Options");
        Assert.True(options.soundOff.activeSelf);
        Assert.True(options.musicOff.activeSelf);
        Assert.True(MasterAudio.PlaylistsMuted);
        options.OnClickMusicToggle();
        Assert.True(options.musicOn.activeSelf);
        Assert.False(MasterAudio.PlaylistsMuted);
    }

    [Theory]
    [InlineData("OnClickChangeLanguage", "ChangeLanguage", null)]
    [InlineData("OnClickCredits", "Credits", null)]
    [InlineData("OnClickDebugSettings", "DebugMenu", null)]
    [InlineData("OnClickLeaderboards", null, "Leaderboard")]
    [InlineData("OnClickAchievements", null, "Achievements")]
    public void OptionsButtonsOpenTheirPages(string button, string popup, string servicePage) {
        Tap("Options", button);
        Wait(1f);

        // Leaderboards and Achievements open no popup; they show a Play Games page, recorded in
        // lastUIShown.
        Assert.Equal(popup, OpenPopup());
        if (servicePage != null) {
            Assert.Equal(servicePage, PlayGamesPlatform.Instance.lastUIShown);
        }
    }

    [Fact]
    public void DebugButtonFollowsDebugSettings() {
        Assert.False(Find<Menu3D_Options>("Options").debugButton.activeSelf);
        DebugSettings.Instance.showDebugSettingsButton = true;
        // The button is checked only after a trip into a level and back, not right after the flag
        // is set.
        PlayLevel(0, 1);
        BackToLevelSelect();

        Assert.True(Find<Menu3D_Options>("Options").debugButton.activeSelf);
    }
}

// Job 10: world select.
public class WorldSelectTests : GameTest {
    [Fact]
    public void LockedWorldShowsStarsNeededAndStaysShut() {
        Menu3D_WorldSelect select = Find<Menu3D_WorldSelect>("WorldSelect");
        Find<Menu3D_MainMenu>("MainMenu").OnClickPlay();
        Wait(1f);
        Assert.True(select.worldInfos[0].playButton.activeSelf);
        Assert.True(select.worldInfos[1].lockedRoot.activeSelf);
        Assert.False(select.worldInfos[1].playButton.activeSelf);
        // World index 1 is locked: it shows its lock and the 9 stars it needs, with no play
        // button.
        Assert.Equal("9", select.worldInfos[1].starsNeeded.text);

        select.OnClickWorld(1);
        Wait(1f);
        Assert.Equal("WorldSelect", Game.backgroundManager.activePositionName);
        Assert.NotEqual("World_02", Game.currentWorldID);
    }

    [Fact]
    public void WorldOutOfViewTurnsOffAndCountsUpAgainBackInView() {
        PlayLevel(0, 1);
        Game.LevelCompleted(3, 500, false);
        BackToLevelSelect();
        WorldInfo world = Find<Menu3D_WorldSelect>("WorldSelect").worldInfos[0];
        UISprite fill = world.countUpFill.GetComponent<UISprite>();
        // Three stars on the first level out of the world's 18 (the "3/18" in LevelSelectTests)
        // gives a fill of 3/18 = 1/6, checked to three decimals.
        Assert.Equal(1f / 6f, fill.fillAmount, 3);

        Transform list = GameObject.Find("Worlds").transform;
        // Moving the list 3000 units left takes the world out of view; within 0.1 s its root and
        // play collider must turn off.
        list.localPosition = new Vector3(-3000f, 0f, 0f);
        Wait(0.1f);
        Assert.False(world.transform.FindChild("Root").gameObject.activeSelf);
        Assert.False(world.playButton.GetComponent<BoxCollider>().enabled);

        list.localPosition = Vector3.zero;
        Wait(0.1f);
        Assert.True(world.playButton.activeInHierarchy);
        Assert.True(world.playButton.GetComponent<BoxCollider>().enabled);
        // Back in view, the fill starts below 1/6 and counts up to it again within a second.
        Assert.True(fill.fillAmount < 1f / 6f);
        Wait(1f);
        Assert.Equal(1f / 6f, fill.fillAmount, 3);
    }
}

// Job 11: level select.
public class LevelSelectTests : GameTest {
    static Button_LevelLoad Button(int index) {
        return Find<Menu3D_LevelSelect>("LevelSelect").regularLevelGrid.transform.GetChild(index).GetComponent<Button_LevelLoad>();
    }

    [Fact]
    public void LevelSelectShowsTheWorldAndLoadsAnOpenLevel() {
        PlayLevel(0, 0);
        Game.LevelCompleted(3, 1200, true);
        BackToLevelSelect();

        // One level with three stars and a medal: 3 of 18 stars and 1 of 3 medals, with six level
        // buttons in the scene.
        Assert.Equal("3/18", Find<UILabel>("Stars").text);
        Assert.Equal("1/3", Find<UILabel>("Medals").text);
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<Button_LevelLoad>().Length);
        Assert.Equal("Icon_CollectedStar", Button(0).stars[2].spriteName);
        Button(1).OnClick();
        Find<SceneManager>("_SceneManager").StartLoading();
        // The stub's LoadLevel sets loadedLevelName, so this confirms the second button loaded
        // World1_Level_02.
        Assert.Equal("World1_Level_02", Application.loadedLevelName);
    }

    [Fact]
    public void WaitingLevelOpensGetPremium() {
        Game.UnlockWorld(1, false);
        Find<Menu3D_WorldSelect>("WorldSelect").OnClickWorld(1);
        // Without premium, the first level of the second world opens GetPremium, keeps that level
        // in unlockTimeLevelID and loads no level.
        Button(0).OnClick();
        Wait(1f);

        Assert.Equal("GetPremium", OpenPopup());
        Assert.Equal("World2_Level_01", Game.unlockTimeLevelID);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void LockedBonusLevelTellsTheMedalsStillNeeded() {
        PlayLevel(0, 0);
        // One medal won, so the bonus level still asks for one more, with the locked sound.
        Game.LevelCompleted(1, 100, true);
        BackToLevelSelect();
        Find<Button_LevelLoad>("BonusLevelButton(Clone)").OnClick();
        Wait(1f);

        Assert.Equal("CollectMedalToUnlock", OpenPopup());
        Assert.Equal("1", Find<UILabel>("MedalsNeeded").text);
        Assert.Equal("sfx_level_locked", MasterAudio.LastSoundPlayed);
    }

    [Fact]
    public void CollectedStarsRipple() {
        PlayLevel(0, 0);
        Game.LevelCompleted(2, 100, false);
        BackToLevelSelect();
        // After four seconds the second star, one of the two won, is at scale 1.3 and the third,
        // not won, at 1; both compare exactly.
        Wait(4f);

        Assert.Equal(1.3f, Button(0).stars[1].transform.localScale.x);
        Assert.Equal(1f, Button(0).stars[2].transform.localScale.x);
    }
}
