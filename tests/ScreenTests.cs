/*
 * Checks the screens around play: the medal goal bar and popup, the world unlocked popup, scene
 * loading between intro, levels and menus, UIManager's popup queue and input blocking, quality and
 * atlas choice, and small screen helpers. The tests set game or device state, call the screens'
 * public handlers, wait where a transition is timed, and then assert on widget positions, texts,
 * animator states and loaded scene names. QualityTests overwrites device values and
 * Application.dataPath and puts them back in finally blocks, so later tests see the original
 * values.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using static AnchorHandler.AnchorPoint;

// Job 12: medal goals.
public class MedalGoalTests : GameTest {
    /// <summary>
    /// Looked up on each access, so it returns the bar of the level loaded at that moment.
    /// </summary>
    static MedalBar Bar {
        get { return Find<MedalBar>("MedalBar"); }
    }

    [Fact]
    public void BarAndPopupShowTheLevelsTwoGoals() {
        PlayLevel(0, 1);
        // Level 1 has a score goal of 1000 and a time goal of 2:05. With two goals, the middle
        // goalInfo entry is active and the goals sit at -100 and 100.
        Bar.Setup(false, false);
        Bar.OnClickMedalGoal();
        Wait(0.5f);

        Assert.Equal("MedalGoal", OpenPopup());
        Popup_MedalGoal popup = Find<Popup_MedalGoal>("MedalGoal");
        Assert.Equal("Medal Goal", popup.title.text);
        Assert.False(popup.medalCollectedFrame.activeSelf);
        Assert.Equal(new[] { false, true, false }, popup.medalInfo.goalInfo.Select(g => g.root.activeSelf));
        Assert.Equal("1000", popup.medalInfo.scoreGoal.scoreLabel.text);
        Assert.Equal("2:05", popup.medalInfo.timeGoal.timeLabel.text);
        Assert.Equal(-100f, popup.medalInfo.scoreGoal.scoreRoot.localPosition.x);
        Assert.Equal(100f, popup.medalInfo.timeGoal.timeRoot.localPosition.x);
    }

    [Theory]
    [InlineData(0, 300, false, false, new[] { 0f })]
    [InlineData(1, 400, true, false, new[] { 40f, -40f })]
    [InlineData(2, 500, false, true, new[] { 80f, 0f, -80f })]
    public void BarFrameSlotsAndPlusesFollowTheGoalCount(int level, int width, bool twoPluses, bool threePluses, float[] slots) {
        PlayLevel(0, level);
        Bar.Setup(false, false);

        MedalBar.MedalInfo info = Bar.medalInfo;
        Assert.Equal(width, info.frame.width);
        Assert.Equal(twoPluses, info.twoGoalPluses.activeSelf);
        Assert.Equal(threePluses, info.threeGoalPluses.activeSelf);
        // The not-collected badge sits at the negative of the level's badgeOffsets entry.
        Assert.Equal(-info.sizes[level].badgeOffsets, info.medalNotCollectedRoot.localPosition.x);
        // Goals are listed stars first, then score, time, button, slider, gum and balloon. The
        // active ones, in that order, must match the slots, so order matters and not just the set
        // of values.
        Transform[] goals = info.starGoals.Concat(new[] { info.scoreGoal.scoreRoot, info.timeGoal.timeRoot, info.buttonGoal.buttonRoot,
            info.sliderGoal.sliderRoot, info.gumGoal.gumRoot, info.balloonGoal.balloonRoot }).ToArray();
        Assert.Equal(slots, goals.Where(g => g.gameObject.activeSelf).Select(g => g.localPosition.x));
    }

    [Fact]
    public void BarWithNoGoalsTakesTheOneGoalFrame() {
        PlayLevel(0, 0);
        // Without stars as a goal, level 0 has no goals and takes the one-goal frame: width 300
        // with the badge at -120.
        Game.worlds[0].levels[0].medal.starsAsGoal = false;
        Bar.Setup(false, false);

        Assert.Equal(300, Bar.medalInfo.frame.width);
        Assert.Equal(-120f, Bar.medalInfo.medalNotCollectedRoot.localPosition.x);
    }

    [Theory]
    [InlineData(true, false, true, true, 0f, true)]
    [InlineData(true, false, false, true, 0f, false)]
    [InlineData(false, true, true, true, 1f, false)]
    [InlineData(false, false, false, false, 1f, false)]
    public void BadgeGrowsOnlyForAMedalWonThisTime(bool now, bool before, bool saved, bool shown, float scale, bool grows) {
        PlayLevel(0, 0);
        Game.LevelCompleted(3, 100, saved);
        Bar.Setup(now, before);
        Bar.ShowMedalIfCollected();

        Assert.Equal(shown, Bar.medalInfo.medalRoot.gameObject.activeSelf);
        Assert.Equal(scale, Bar.medalInfo.medalRoot.localScale.x);
        Assert.Equal(grows, Bar.medalInfo.medalAnimation.isPlaying);
    }

    [Theory]
    [InlineData(1, 2, 0, "Use 1 slider|Use 2 gums|Pop no balloons")]
    [InlineData(0, 1, 2, "Use no sliders|Use 1 gum|Pop 2 balloons")]
    [InlineData(2, 0, 1, "Use 2 sliders|Use no gum|Pop 1 balloon")]
    public void PopupWordsEachCountAndPlacesThreeGoals(int sliders, int gums, int balloons, string texts) {
        // The counts are changed on level 2's data before PlayLevel, so the popup reads these
        // rows.
        GameManager.Medal medal = Game.worlds[0].levels[2].medal;
        medal.sliders = sliders;
        medal.gums = gums;
        medal.balloons = balloons;
        PlayLevel(0, 2);
        Game.LevelCompleted(3, 100, true);
        Bar.OnClickMedalGoal();
        Wait(0.5f);

        Popup_MedalGoal popup = Find<Popup_MedalGoal>("MedalGoal");
        Popup_MedalGoal.MedalInfo info = popup.medalInfo;
        Assert.Equal("Medal Won", popup.title.text);
        Assert.True(popup.medalCollectedFrame.activeSelf);
        Assert.Equal(new[] { false, false, true }, info.goalInfo.Select(g => g.root.activeSelf));
        Assert.Equal(texts, info.sliderGoal.sliderLabel.text + "|" + info.gumGoal.gumLabel.text + "|" + info.balloonGoal.balloonLabel.text);
        // With three goals, the popup places them at -200, 0 and 200.
        Assert.Equal(new[] { -200f, 0f, 200f }, new[] { info.sliderGoal.sliderRoot, info.gumGoal.gumRoot, info.balloonGoal.balloonRoot }.Select(g => g.localPosition.x));
    }
}

// Job 13: the world unlocked popup.
public class WorldUnlockedTests : GameTest {
    [Fact]
    public void NinthStarShowsWorldTwoAndGoThereOpensTheWorldSelect() {
        PlayLevel(0, 2);
        // Three 3-star completions of levels 0 to 2 make nine stars. That opens the popup for
        // World2, Sandy Shore, with its HD sprite.
        for (int i = 0; i < 3; i++) {
            Game.currentLevelID = Game.worlds[0].levels[i].levelID;
            Game.LevelCompleted(3, 100, false);
        }
        Wait(0.5f);
        Assert.Equal("WorldUnlocked", OpenPopup());
        Assert.Equal("Sandy Shore", Find<UILabel>("WorldName").text);
        Texture sprite = Find<UITexture>("WorldSprite").mainTexture;
        Assert.Equal("World2_HD", sprite.name);

        Find<Popup_WorldUnlocked>("WorldUnlocked").OnClickGoThere();
        Wait(0.5f);
        Assert.Null(OpenPopup());
        // The texture the popup held is a different object from a fresh load of the same resource
        // path.
        Assert.NotSame(sprite, Resources.Load("WorldSprites/World2_HD"));
        // Go There moves the end screen camera out. Only after StartLoading and LoadCompleted are
        // the unlocked flag and the WorldSelect background position set.
        Assert.Equal("MoveOut", Find<Animator>("EndScreenCamera").currentState);
        SceneManager scenes = Find<SceneManager>("_SceneManager");
        scenes.StartLoading();
        Wait(0.5f);
        scenes.LoadCompleted();

        Assert.True(Game.worldUnlocked);
        Assert.Equal("WorldSelect", Game.backgroundManager.activePositionName);
    }

    [Theory]
    [InlineData(0, "_HD", "", null)]
    [InlineData(1, "_SD", "Sandy Shore", "World2_SD")]
    [InlineData(2, "_HD", "Frozen Peaks", "World3_HD")]
    public void ShowsTheLastWorldReachedAtTheCurrentQuality(int lastWorld, string quality, string name, string sprite) {
        // A starsToUnlock of 0 on worlds 1 to lastWorld makes each of them reached, and the popup
        // shows the highest with the sprite suffix taken from quality. With lastWorld 0, the name
        // is empty and no texture is set.
        for (int i = 1; i <= lastWorld; i++) {
            Game.worlds[i].starsToUnlock = 0;
        }
        QualityManager.Instance.quality = quality;
        UIManager.Instance.PopIn("WorldUnlocked");
        Wait(0.5f);

        Assert.Equal(name, Find<UILabel>("WorldName").text);
        Texture texture = Find<UITexture>("WorldSprite").mainTexture;
        Assert.Equal(sprite, texture != null ? texture.name : null);
    }
}

// Job 14: scene flow.
public class SceneFlowTests : GameTest {
    static SceneManager Loader {
        get { return Find<SceneManager>("_SceneManager"); }
    }

    /// <summary>
    /// Texture of the first reference atlas. It is expected to be null inside a level and
    /// MainMenu_HD in the menu.
    /// </summary>
    static Texture MenuTexture {
        get { return QualityManager.Instance.atlases[0].referenceAtlas.spriteMaterial.mainTexture; }
    }

    [Fact]
    public void IntroLevelAndNextLevelLoadBehindTheLoadScreen() {
        Game.currentWorldID = Game.worlds[0].worldID;
        Game.currentLevelID = Game.worlds[0].levels[0].levelID;
        // LoadLevel blocks the cameras, shows the load screen and mutes the playlist before
        // anything loads.
        Game.LoadLevel();
        Assert.False(UIManager.Instance.camerasEnabled);
        Assert.True(Find<Animator>("LoadScreen").GetBool("active"));
        Assert.Equal(0f, MasterAudio.PlaylistMasterVolume);

        // The first StartLoading loads the HD intro with the Intro playlist. Only after
        // IntroComplete does the next StartLoading reach the level and hide the load screen.
        Loader.StartLoading();
        Assert.Equal("Intro_HD", Application.loadedLevelName);
        Assert.Equal("Intro", MasterAudio.CurrentPlaylistName);
        Assert.Null(MenuTexture);
        Loader.IntroComplete();
        Loader.StartLoading();
        Assert.Equal("World1_Level_01", Application.loadedLevelName);
        Assert.Equal("Ingame", MasterAudio.CurrentPlaylistName);
        Assert.False(Find<Animator>("LoadScreen").GetBool("active"));
        // The cameras come back only after LoadCompleted and a short wait.
        Loader.LoadCompleted();
        Wait(0.5f);
        Assert.True(UIManager.Instance.camerasEnabled);
        Assert.NotNull(GameObject.Find("Ingame"));

        // Next plays the NextLevel transition, and the panel's nextLevel event loads level 2
        // without another StartLoading.
        Game.LevelCompleted(3, 100, false);
        Find<Menu_EndScreen>("EndScreen").OnClickNext();
        Assert.Equal("NextLevel", Find<Animator>("TransitionPanel").currentState);
        Find<TransitionManager>("TransitionPanel").Event(TransitionManager.TransitionType.nextLevel);
        Assert.Equal("World1_Level_02", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Ingame"));
        Assert.True(UIManager.Instance.camerasEnabled);
    }

    [Theory]
    [InlineData("WorldSelect", -2000f)]
    [InlineData("LevelSelect", -4000f)]
    public void BackToTheMenuRestoresTextureMusicAndScreen(string screen, float x) {
        PlayLevel(0, 1);
        Assert.Null(MenuTexture);
        if (screen == "WorldSelect") {
            Game.LoadWorldSelect();
        } else {
            Game.LoadLevelSelect();
        }
        Loader.StartLoading();
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Equal("Menu", MasterAudio.CurrentPlaylistName);
        Assert.Equal("MainMenu_HD", MenuTexture.name);
        Wait(0.5f);
        Loader.LoadCompleted();
        Wait(0.1f);

        Assert.Equal(screen, Game.backgroundManager.activePositionName);
        Assert.False(Game.backgroundManager.movingToTarget);
        Assert.Equal(x, GameObject.Find("_BackgroundManager").transform.localPosition.x);
        Assert.True(UIManager.Instance.camerasEnabled);
    }

    [Fact]
    public void NextWithTheNextLevelLockedGoesToTheLevelSelect() {
        // Level 1 is not completed, so its next level is locked and Next leads to the Menu scene.
        PlayLevel(0, 1);
        Find<Menu_EndScreen>("EndScreen").OnClickNext();
        Loader.StartLoading();

        Assert.Equal("Menu", Application.loadedLevelName);
    }
}

// Job 15: menus and popups.
public class UIManagerTests : GameTest {
    /// <summary>
    /// popupID of every Popup object present, in the order FindObjectsOfType returns them.
    /// </summary>
    static string[] OpenPopups() {
        return Object.FindObjectsOfType<Popup>().Select(p => p.popupID).ToArray();
    }

    [Fact]
    public void SecondPopupOpensOnceTheFirstHasGone() {
        UIManager ui = UIManager.Instance;
        // The UI camera is off while the popup animates in and is back on after 0.5 s.
        ui.PopIn("RateMyGame");
        Assert.False(Find<UICamera>("Camera").enabled);
        Wait(0.5f);
        Assert.True(Find<UICamera>("Camera").enabled);

        // The second PopIn waits: RateMyGame stays until it has gone, then Credits replaces it
        // with the cameras off during its entry.
        ui.PopIn("Credits");
        Assert.Equal(new[] { "RateMyGame" }, OpenPopups());
        Wait(0.5f);
        Assert.Equal(new[] { "Credits" }, OpenPopups());
        Assert.False(ui.camerasEnabled);
        Wait(0.5f);
        Assert.True(ui.camerasEnabled);
        Assert.True(ui.popupActive);
    }

    [Fact]
    public void OpenPopupAskedAgainStays() {
        UIManager.Instance.PopIn("RateMyGame");
        Wait(0.5f);
        // Asking again for the popup that is already open keeps a single instance.
        UIManager.Instance.PopIn("RateMyGame");
        Wait(0.5f);

        Assert.Equal(new[] { "RateMyGame" }, OpenPopups());
    }

    [Fact]
    public void MenuAskedInWhileMovingOutComesBackIn() {
        UIManager ui = UIManager.Instance;
        ui.PushIn("Ingame");
        Wait(0.5f);
        // A PushIn straight after PushOut reverses the move-out, so the Ingame menu stays and ends
        // in MoveIn.
        ui.PushOut();
        ui.PushIn("Ingame");
        Wait(1f);

        Assert.NotNull(GameObject.Find("Ingame"));
        Assert.Equal("MoveIn", GameObject.Find("Ingame").transform.FindChild("Animation").GetComponent<Animator>().currentState);
        Assert.True(ui.camerasEnabled);
    }

    [Fact]
    public void BlockedInputIsFreedAfterThreeSeconds() {
        // The block still holds at 2.8 s and is released by 3.3 s, which brackets a three-second
        // timeout.
        UIManager.Instance.BlockAll();
        Wait(2.8f);
        Assert.False(UIManager.Instance.camerasEnabled);
        Wait(0.5f);

        Assert.True(UIManager.Instance.camerasEnabled);
    }
}

// Job 16: quality and atlases.
public class QualityTests : GameTest {
    [Theory]
    [InlineData(1920f, 4096, 8, "_HD")]
    [InlineData(1280f, 4096, 8, "_SD")]
    [InlineData(1920f, 2048, 8, "_SD")]
    [InlineData(1920f, 4096, 0, "_SD")]
    public void DevicePicksTheQualityOfTheAtlases(float height, int maxTextureSize, int stencil, string quality) {
        // The device values are kept as a tuple and restored in finally, even if Start throws. The
        // screen is 1080 wide with the row's height.
        var device = (NGUITools.screenSize, SystemInfo.maxTextureSize, SystemInfo.supportsStencil);
        (NGUITools.screenSize, SystemInfo.maxTextureSize, SystemInfo.supportsStencil) = (new Vector2(1080f, height), maxTextureSize, stencil);
        try {
            Start();
        } finally {
            (NGUITools.screenSize, SystemInfo.maxTextureSize, SystemInfo.supportsStencil) = device;
        }

        Assert.Equal(quality, QualityManager.Instance.quality);
        Assert.Equal(quality, QualityManager.Instance.backgroundQuality);
        UIAtlas atlas = QualityManager.Instance.atlases[0].referenceAtlas;
        Assert.Equal("MainMenu" + quality, atlas.replacement.name);
        Assert.Equal("MainMenu" + quality, atlas.spriteMaterial.mainTexture.name);
    }

    [Fact]
    public void LowresToolHalvesTheHdAtlas() {
        string dataPath = Application.dataPath;
        // dataPath points into the save folder so the tool writes its PNG there.
        Application.dataPath = Path.Combine(saveFolder, "Assets");
        try {
            QualityManager.Instance.SetupLowAtlasData();
            Texture2D written = new Texture2D(1, 1);
            written.LoadImage(File.ReadAllBytes(Path.Combine(Application.dataPath, "Resources/Atlas/MainMenu_SD.png")));
            // The SD image written is 64 by 32 pixels.
            Assert.Equal(new[] { 64, 32 }, new[] { written.width, written.height });
        } finally {
            Application.dataPath = dataPath;
        }

        UIAtlas low = (UIAtlas)Resources.Load("Atlas/MainMenu_SD", typeof(UIAtlas));
        // The SD atlas has pixelSize 2 and holds three sprites, with Button_Play at 33,0 and a
        // size of 31 by 16.
        Assert.Equal(2f, low.pixelSize);
        UISpriteData play = low.spriteList.Single(s => s.name == "Button_Play");
        Assert.Equal(new[] { 33, 0, 31, 16 }, new[] { play.x, play.y, play.width, play.height });
        Assert.Equal(3, low.spriteList.Count);
    }
}

// Job 17: screen helpers and animation events.
public class ScreenHelperTests : GameTest {
    [Fact]
    public void HelpersSetUpTheirObjectsAndEventsReachTheirTargets() {
        AnchorHandler anchors = Find<AnchorHandler>("Anchors");
        // Before any level, the anchors have no AnchorCamera and no UIAnchor, report a 720 by 1280
        // resolution, and the clouds' texture x offset is 0.25.
        Assert.Null(GameObject.Find("AnchorCamera"));
        Assert.Null(anchors.leftPoint.GetComponent<UIAnchor>());
        Assert.Equal(720f, anchors.GetHorizontalResolution());
        Assert.Equal(1280f, anchors.GetVerticalResolution());
        Assert.Equal(0.25f, Find<Renderer>("Clouds").sharedMaterial.GetTextureOffset("_MainTex").x);

        PlayLevel(0, 1);
        // Inside level 1, the background is lowered to y -50 and the shadow camera uses the Shadow
        // replacement shader.
        Assert.Equal(-50f, GameObject.Find("LevelBackground").transform.localPosition.y);
        Assert.Equal("Shadow", Find<Camera>("ShadowCamera").replacementShader.name);
        // The Jump event plays the Jump sound. The bonus banner turns on, and AchievementDisplayed
        // turns it off again.
        Find<CharacterAnimatorEvents>("CharacterAnimator").SendEvent("Jump");
        Assert.Equal("Jump", MasterAudio.LastSoundPlayed);
        GameServiceManager.Instance.BonusLevelUnlocked();
        Animator banner = Find<Animator>("AchievementBanner");
        Assert.True(banner.GetBool("active"));
        Find<AchievementShown>("AchievementBanner").AchievementDisplayed();
        Assert.False(banner.GetBool("active"));
    }

    [Theory]
    [InlineData(Top, 0f, 640f)]
    [InlineData(Bottom, 0f, -640f)]
    [InlineData(Left, -360f, 0f)]
    [InlineData(Right, 360f, 0f)]
    [InlineData(TopRight, 360f, 640f)]
    [InlineData(TopLeft, -360f, 640f)]
    [InlineData(BottomRight, 360f, -640f)]
    [InlineData(BottomLeft, -360f, -640f)]
    [InlineData(Center, 0f, 0f)]
    [InlineData(None, 5f, 6f)]
    public void AnchorPointTakesTheScreenEdges(AnchorHandler.AnchorPoint point, float x, float y) {
        Vector3 position = Find<AnchorHandler>("Anchors").GetAnchorPoint(new Vector3(5f, 6f, 7f), point);

        Assert.Equal(new Vector3(x, y, 7f), position);
    }

    [Theory]
    [InlineData(160, 40, -30f, -150f)]
    [InlineData(40, 100, 60f, -60f)]
    [InlineData(60, 60, 30f, -90f)]
    public void IconAndLabelShiftByHalfTheirWidthDifference(int labelWidth, int iconWidth, float labelX, float iconX) {
        UIManager.Instance.PopIn("GetPremium");
        Wait(0.5f);
        CenterIconAndLabel center = Find<CenterIconAndLabel>("VideoButton");
        center.label.width = labelWidth;
        center.icon.width = iconWidth;
        center.CenterItems();

        Assert.Equal(labelX, center.label.transform.localPosition.x);
        Assert.Equal(iconX, center.icon.transform.localPosition.x);
    }

    [Fact]
    public void AnimateUVOffsetsTheTargetsChosenMaterial() {
        GameObject water = new GameObject("Water");
        // The target has two materials. With materialIndex 1, only the second gets the 0.5 y
        // offset after 0.1 s.
        Material[] materials = { new Material(), new Material() };
        water.AddComponent<Renderer>().sharedMaterials = materials;
        AnimateUV animate = new GameObject("Waves").AddComponent<AnimateUV>();
        animate.target = water;
        animate.materialIndex = 1;
        animate.UVOffset = new Vector2(0f, 0.5f);
        Wait(0.1f);

        Assert.Equal(0f, materials[0].GetTextureOffset("_MainTex").y);
        Assert.Equal(0.5f, materials[1].GetTextureOffset("_MainTex").y);
    }
}
