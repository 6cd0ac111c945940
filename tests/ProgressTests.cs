/*
 * Checks saved progress, level completion, timed unlocks for free players, restart offers and
 * solution steps through the GameTest helpers. The tests set Game fields or simulate purchases and
 * taps, call Wait where timed UI has to settle, and then assert on Game state, loaded level names,
 * the open popup and the PlayGamesPlatform and EtceteraAndroid values. Where Start() is called
 * between acting and asserting, the asserts check the values present after that call, not only
 * in-memory state.
 */
using System;
using GooglePlayGames;
using Prime31;
using UnityEngine;
using Xunit;

// Job 1: what StartupTests does not cover.
public class SavedStateTests : GameTest {
    /// <summary>
    /// Row 1.0 resets the rate state: the version session count drops back to 1, the rated flag
    /// clears and the rate time moves more than 23 hours ahead. Row 1.2 keeps the flag and counts a
    /// second version session. In both rows the overall session count is 2.
    /// </summary>
    [Theory]
    [InlineData(1.0f, true)]
    [InlineData(1.2f, false)]
    public void OnlyAnOlderSavedVersionResetsTheRateState(float savedVersion, bool updated) {
        Game.hasRatedThisVersion = true;
        // The rate time starts an hour in the past, so a value more than 23 hours ahead can only
        // come from a reset.
        Game.rateTime = DateTime.UtcNow.AddHours(-1);
        ES2.Save(savedVersion, "settings?tag=currentGameVersion");

        Start();

        Assert.Equal(updated ? 1 : 2, Game.versionSessionCount);
        Assert.Equal(!updated, Game.hasRatedThisVersion);
        Assert.Equal(updated, Game.rateTime > DateTime.UtcNow.AddHours(23));
        Assert.Equal(2, Game.sessionCount);
    }

    [Fact]
    public void PaidPremiumComesBackOnTheNextStart() {
        // Marks the next purchase as paid before the premium product is bought. Start then has to
        // bring back both premium flags while leaving the all-worlds flag false.
        Unibiller.PayNextPurchase();
        TransactionManager.Instance.InitiatePurchase("com.example.game.premium");

        Start();

        Assert.True(Game.premiumPurchased);
        Assert.True(Game.payingUser);
        Assert.False(Game.allWorldUnlockPurchased);
    }
}

// Job 2: level completion and unlocks.
public class LevelCompletionTests : GameTest {
    [Fact]
    public void ThreeLevelsThroughTheEndScreenUnlockTheNextWorld() {
        PlayLevel(0, 0);
        // Each pass completes the current level with three stars, takes the end screen's Next and
        // fires the nextLevel event. After three passes nine stars are collected and the fourth
        // level is loaded.
        foreach (int score in new[] { 1200, 900, 800 }) {
            Game.LevelCompleted(3, score, false);
            Find<Menu_EndScreen>("EndScreen").OnClickNext();
            Find<TransitionManager>("TransitionPanel").Event(TransitionManager.TransitionType.nextLevel);
            Wait(0.5f);
        }

        Assert.Equal("World1_Level_04", Application.loadedLevelName);
        Assert.Equal("WorldUnlocked", OpenPopup());
        Assert.True(Game.worlds[1].unlocked);
        // 2900 is the sum of the three scores: 1200 + 900 + 800.
        Assert.Equal(2900, PlayGamesPlatform.Instance.scoresByBoard["leaderboard_world_1"]);
        // Nine stars give 9 * 100 / 57 ≈ 15.789474, compared to six decimal places.
        Assert.Equal(9 * 100.0 / 57, PlayGamesPlatform.Instance.achievementProgress["achievement_all_stars"], 6);
        EtceteraAndroid.Notification notification = Assert.Single(EtceteraAndroid.scheduledNotifications);
        // 1800 seconds is thirty minutes, and the ten-second margin allows for time passing before
        // scheduling.
        Assert.InRange(notification.secondsFromNow, 1790, 1800);
        Assert.Equal("Low Tide", notification.subtitle);
    }

    [Fact]
    public void AWorseReplayKeepsTheBest() {
        PlayLevel(0, 0);
        // Each field keeps its own best. Stars come from the third run, and the high score and
        // medal come from the first run. The weaker second run changes nothing.
        Game.LevelCompleted(2, 1200, true);
        Game.LevelCompleted(1, 100, false);
        Game.LevelCompleted(3, 900, false);

        Start();

        Assert.Equal(3, Game.worlds[0].levels[0].collectedStars);
        Assert.Equal(1200, Game.worlds[0].levels[0].highScore);
        Assert.True(Game.worlds[0].levels[0].medalCollected);
        Assert.Equal(3, Game.GetStarsCollected());
    }

    [Fact]
    public void OneStarShortKeepsTheNextWorldLocked() {
        PlayLevel(0, 0);
        // 3 + 3 + 2 = 8 stars, one short of the nine that opened world 1 above. currentLevelID is
        // advanced by hand instead of through the end screen.
        foreach (int stars in new[] { 3, 3, 2 }) {
            Game.LevelCompleted(stars, 100, false);
            Game.currentLevelID = Game.GetNextLevel();
        }
        Wait(0.5f);

        Assert.False(Game.worlds[1].unlocked);
        Assert.False(Game.worlds[1].levels[0].unlocked);
        Assert.Null(OpenPopup());
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void MedalsOpenTheBonusLevelButTheLastRegularLevelDoesNot(int medals, bool opens) {
        // All five levels are completed with one star in both rows, but only the first `medals`
        // levels earn a medal. One medal leaves the bonus level and banner off, and two medals
        // turn them on.
        for (int level = 0; level < 5; level++) {
            PlayLevel(0, level);
            Game.LevelCompleted(1, 100, level < medals);
        }

        Assert.Equal(opens, Game.IsLevelUnlocked("World1_BonusLevel_01"));
        Assert.Equal(opens, Find<Animator>("AchievementBanner").GetBool("active"));
    }
}

// Job 3: timed unlock for free players.
public class TimedUnlockTests : GameTest {
    /// <summary>
    /// Looked up on each access, so it returns the popup instance open at that moment.
    /// </summary>
    static Popup_GetPremium GetPremium {
        get { return Find<Popup_GetPremium>("GetPremium"); }
    }

    /// <summary>
    /// Unlocks world 1, opens it in the world select and taps the cloned level button, which leaves
    /// GetPremium open with the wait running. The waits let the menu animations finish.
    /// </summary>
    void TapWaitingLevel() {
        Game.UnlockWorld(1, false);
        Find<Menu3D_WorldSelect>("WorldSelect").OnClickWorld(1);
        Wait(1f);
        Find<Button_LevelLoad>("LevelButton(Clone)").OnClick();
        Wait(0.5f);
    }

    [Fact]
    public void AVideoEndsTheWaitAndPlayNowLoadsTheLevel() {
        TapWaitingLevel();
        Assert.Equal("GetPremium", OpenPopup());
        Assert.StartsWith("29 min", Find<UILabel>("Time").text);

        GetPremium.OnClickWatchVideo();
        GetPremium.OnClickPlayNow();
        Find<SceneManager>("_SceneManager").StartLoading();

        Assert.Equal("World2_Level_01", Application.loadedLevelName);
    }

    [Fact]
    public void CountdownAndFillFollowAdManagersHours() {
        // With waitTime 120, the label after one video reads 1 h 29 min and the lock fill is 0.25
        // (checked to two decimals), while the level stays time-locked.
        AdManager.Instance.waitTime = 120f;
        TapWaitingLevel();
        GetPremium.OnClickWatchVideo();
        Wait(0.2f);

        Assert.Equal("1 h 29 min", Find<UILabel>("Time").text);
        Assert.Equal(0.25f, Find<UISprite>("LockFill").fillAmount, 2);
        Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
    }

    [Fact]
    public void PlayNowWhileWaitingLoadsNothing() {
        TapWaitingLevel();
        // Play Now with neither a video nor a purchase leaves no popup, keeps the Menu scene and
        // keeps the load screen off.
        GetPremium.OnClickPlayNow();
        Wait(0.5f);

        Assert.Null(OpenPopup());
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.False(Find<Animator>("LoadScreen").GetBool("active"));
    }

    [Fact]
    public void NothingWaitsOncePremiumIsBought() {
        TapWaitingLevel();
        Unibiller.PayNextPurchase();
        GetPremium.OnClickBuy();
        // World 2 is unlocked after the purchase, so its first level opens at once, with a
        // timestamp that is not in the future and a lock that is not waiting.
        Game.UnlockWorld(2, false);

        Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
        Assert.True(Game.worlds[2].levels[0].unlockTimeStamp <= DateTime.UtcNow);
        Assert.False(Find<Animator>("Lock").GetBool("Waiting"));
    }
}

// Job 4: restart count and solution offers.
public class RestartTests : GameTest {
    /// <summary>
    /// Each restart requests the restart transition from UIManager and also fires the panel's
    /// restart event directly. A single wait at the end lets any offer popup open.
    /// </summary>
    static void Restart(int times) {
        for (int i = 0; i < times; i++) {
            UIManager.Instance.Transition(TransitionManager.TransitionType.restart, null);
            Find<TransitionManager>("TransitionPanel").Event(TransitionManager.TransitionType.restart);
        }
        Wait(0.5f);
    }

    [Fact]
    public void ThirdRestartOffersAFreeSolution() {
        PlayLevel(0, 3);
        // Two restarts on world 0 level 3 bring no offer; the third brings FreeSolution.
        Restart(2);
        Assert.Null(OpenPopup());

        Restart(1);

        Assert.Equal(3, Game.currentLevelRestarts);
        Assert.Equal("FreeSolution", OpenPopup());
    }

    [Theory]
    [InlineData(0, 2, 0, 0, null)]
    [InlineData(1, 0, 0, 0, "FreeSolution")]
    [InlineData(0, 3, 3, 0, null)]
    [InlineData(0, 3, 2, 1, "BuySolutionsPrompt")]
    public void RestartOffers(int world, int level, int stars, int freeTaken, string offer) {
        // Stars and the taken count are set before PlayLevel, so the level starts with them.
        Game.worlds[world].levels[level].collectedStars = stars;
        Game.freeSolutionsAccuired = freeTaken;
        PlayLevel(world, level);

        Restart(3);

        Assert.Equal(offer, OpenPopup());
    }
}

// Job 5: solution steps.
public class SolutionStepsTests : GameTest {
    /// <summary>
    /// Plays the given level of world 0 and returns the SolutionSteps popup once its pop-in wait is
    /// over.
    /// </summary>
    static Popup_SolutionSteps ShowSteps(int level) {
        PlayLevel(0, level);
        UIManager.Instance.PopIn("SolutionSteps");
        Wait(0.5f);
        return Find<Popup_SolutionSteps>("SolutionSteps");
    }

    /// <summary>
    /// One entry per child of LevelBackground/SolutionSteps, in child order, true where that step
    /// is active.
    /// </summary>
    static bool[] Drawn() {
        Transform steps = GameObject.Find("LevelBackground").transform.FindChild("SolutionSteps");
        bool[] drawn = new bool[steps.childCount];
        for (int i = 0; i < drawn.Length; i++) {
            drawn[i] = steps.GetChild(i).gameObject.activeSelf;
        }
        return drawn;
    }

    [Fact]
    public void BoughtSolutionsPayForHalfTheSteps() {
        PlayLevel(0, 1);
        Unibiller.PayNextPurchase();
        TransactionManager.Instance.InitiatePurchase("com.example.game.solutions5");
        Wait(0.5f);
        Assert.Equal("5", Find<UILabel>("Inventory").text);

        Find<Popup_SolutionSteps>("SolutionSteps").ClickedHalfWaySolution();
        Wait(0.5f);

        // The halfway solution costs two (5 - 2 = 3) and draws the first two of level 1's three
        // steps.
        Assert.Equal(3f, Unibiller.GetCurrencyBalance("solutions"));
        Assert.True(Game.IsCurrentSolutionPurchased(2));
        Assert.Equal(new[] { true, true, false }, Drawn());
        Assert.Null(OpenPopup());
    }

    [Theory]
    [InlineData(3, "OneStepLayout")]
    [InlineData(4, "TwoStepsLayout")]
    [InlineData(1, "ThreeStepsLayout")]
    [InlineData(2, "ThreeStepsLayout")]
    public void LayoutFollowsTheStepCount(int level, string layout) {
        Popup_SolutionSteps popup = ShowSteps(level);

        Assert.Equal(layout == "OneStepLayout", popup.oneStep.activeSelf);
        Assert.Equal(layout == "TwoStepsLayout", popup.twoSteps.activeSelf);
        Assert.Equal(layout == "ThreeStepsLayout", popup.threeSteps.activeSelf);
    }

    [Fact]
    public void TooFewSolutionsOpenBuySolutions() {
        // With no solutions in stock, the one-step purchase opens BuySolutions and draws nothing.
        ShowSteps(2).ClickedOneStepSolution();
        Wait(1f);

        Assert.Equal("BuySolutions", OpenPopup());
        Assert.False(Game.IsCurrentSolutionPurchased(1));
        Assert.DoesNotContain(true, Drawn());
    }

    [Fact]
    public void AnOwnedStepDrawsWithoutPaying() {
        // Ownership is set on the level data before the popup opens, so step 3's show button is
        // already active.
        Game.worlds[0].levels[2].solution3Purchased = true;
        Game.worlds[0].levels[2].medalSolutionPurchased = true;
        Popup_SolutionSteps popup = ShowSteps(2);
        Assert.True(popup.solutionSteps[3].showButtons[0].activeSelf);

        popup.ClickedFullSolution();
        Assert.Equal(new[] { true, true, true, true }, Drawn());
        // The medal solution hides every drawn step and shows the MedalSolution object instead.
        popup.ClickedMedalSolution();
        Wait(0.5f);

        Assert.DoesNotContain(true, Drawn());
        Assert.True(GameObject.Find("LevelBackground").transform.FindChild("MedalSolution").gameObject.activeSelf);
        Assert.Null(OpenPopup());
    }
}
