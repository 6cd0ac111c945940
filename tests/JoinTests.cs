/*
 * Tests that join screens, purchases and saves: a picked world's level result survives a restart,
 * an unpaid purchase ends in the failed popup on time, and a world's tenth level unlocks.
 */
using Xunit;

// Issue 4: the joins that no job could run without.
public class JoinTests : GameTest {
    [Fact]
    public void WorldSelectLeadsToThatWorldsLevelsAndSavesThere() {
        Game.UnlockWorld(1, false);
        Find<Menu3D_WorldSelect>("WorldSelect").OnClickWorld(1);
        Wait(1f);
        Assert.Equal("LevelSelect", Game.backgroundManager.activePositionName);
        Assert.Equal("0/30", Find<UILabel>("Stars").text);

        // Without premium this tap opens GetPremium (see WaitingLevelOpensGetPremium) and no level
        // loads.
        Game.premiumPurchased = true;
        Find<Button_LevelLoad>("LevelButton(Clone)").OnClick();
        Find<SceneManager>("_SceneManager").StartLoading();
        Game.LevelCompleted(2, 700, false);
        // A restart on the same save folder, so the asserts read saved progress.
        Start();

        Assert.Equal(2, Game.worlds[1].levels[0].collectedStars);
        Assert.True(Game.worlds[1].levels[1].unlocked);
    }

    [Theory]
    [InlineData("cancel", 0.6f)]
    [InlineData("none", 45.6f)]
    public void PurchaseNotPaidEndsInTheFailedPopup(string answer, float seconds) {
        System.Environment.SetEnvironmentVariable("UNIBILL_ANSWER", answer);
        TransactionManager.Instance.InitiatePurchase("com.example.game.premium");
        // Checks half a second before the answer time that the first popup still shows, then 0.1 s
        // after it that the third does.
        Wait(seconds - 0.5f);
        Assert.True(TransactionManager.Instance.purchasePopups[0].root.activeSelf);
        Wait(0.6f);

        Assert.False(TransactionManager.Instance.purchasePopups[0].root.activeSelf);
        Assert.True(TransactionManager.Instance.purchasePopups[2].root.activeSelf);
    }

    [Fact]
    public void TenthLevelOfAWorldUnlocksOnItsOwn() {
        Game.premiumPurchased = true;
        PlayLevel(1, 8);
        Game.LevelCompleted(1, 100, false);

        Assert.Equal("World2_Level_10", Game.worlds[1].levels[9].levelID);
        Assert.True(Game.IsLevelUnlocked("World2_Level_10"));
    }
}
