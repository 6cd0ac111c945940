/*
 * Checks that what one run changes (sound switched off, first level finished with three stars, a
 * medal and 1200 points) is read back after a second Start, with both session counters at two.
 */
using DarkTonic.MasterAudio;
using Xunit;

// Job 1: start-up and saved state.
public class StartupTests : GameTest {
    [Fact]
    public void SecondStartReadsWhatTheFirstSaved() {
        Find<Menu3D_Options>("Options").OnClickSoundToggle();
        PlayLevel(0, 0);
        Game.LevelCompleted(3, 1200, true);

        // Second start; the asserts below expect the first run's values to remain.
        Start();

        Assert.Equal(2, Game.sessionCount);
        Assert.Equal(2, Game.versionSessionCount);
        Assert.False(Game.gameAudio);
        Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(3, Game.GetStarsCollected());
        Assert.Equal(1, Game.GetMedalsCollected());
        Assert.Equal(1200, Game.worlds[0].levels[0].highScore);
        // Finishing only level one should unlock level two but not three.
        Assert.True(Game.IsLevelUnlocked("World1_Level_02"));
        Assert.False(Game.IsLevelUnlocked("World1_Level_03"));
    }
}
