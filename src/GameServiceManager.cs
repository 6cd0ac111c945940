/*
 * Reports the player's progress to Google Play Games and shows the game's own achievement banner.
 * Stars and medals go out as percentages of the totals GameManager gives, and a world's score goes
 * to the leaderboard at that world's index. Unlocking an achievement sets the banner animator's
 * "active" flag, and the banner's closing animation event clears it again. Every report and
 * sign-in passes OnAnswered, whose body is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;

/// <summary>
/// Google Play Games: sign-in, achievements with the game's own banner, and one leaderboard per
/// world.
/// </summary>
public class GameServiceManager : MonoBehaviour {
    #region Variables
    public string starsAchievement;
    public string medalsAchievement;
    public string bonusLevelAchievement;
    // One leaderboard per world index.
    public List<string> worldLeaderboards = new List<string>();
    /// <summary>
    /// Its "active" bool shows the banner; BannerShown sets it back to false.
    /// </summary>
    public Animator achievementBanner;
    #endregion

    #region Properties
    public static GameServiceManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion

    #region Methods
    public bool IsSignedIn() {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// Signs out when signed in; otherwise starts sign-in, whose outcome goes to OnAnswered.
    /// </summary>
    public void ToggleSignInStatus() {
        if (IsSignedIn()) {
            PlayGamesPlatform.Instance.SignOut();
        } else {
            PlayGamesPlatform.Instance.Authenticate(OnAnswered);
        }
    }

    public void OpenLeaderboard() {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public void OpenAchievementList() {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// Reports stars and medals collected as percent of all there are.
    /// </summary>
    public void UpdateAchievementProgress() {
        int totalStars = GameManager.Instance.GetTotalStars();
        // Skipped when there are no stars, so nothing is divided by zero.
        if (totalStars > 0) {
            // The 100.0 makes the division floating point: 45 of 60 stars gives 75.0, not an
            // integer result.
            double starsProgress = GameManager.Instance.GetStarsCollected() * 100.0 / totalStars;
            PlayGamesPlatform.Instance.ReportProgress(starsAchievement, starsProgress, OnAnswered);
        }

        int totalMedals = GameManager.Instance.GetTotalMedals();
        if (totalMedals > 0) {
            double medalsProgress = GameManager.Instance.GetMedalsCollected() * 100.0 / totalMedals;
            PlayGamesPlatform.Instance.ReportProgress(medalsAchievement, medalsProgress, OnAnswered);
        }
    }

    public void UpdateAchievementProgress(string achievementID, bool unlocked) {
        if (unlocked) {
            PlayGamesPlatform.Instance.ReportProgress(achievementID, 100.0, OnAnswered);
            // Only an unlock shows the banner; a reset to 0 leaves it hidden.
            achievementBanner.SetBool("active", true);
        } else {
            PlayGamesPlatform.Instance.ReportProgress(achievementID, 0.0, OnAnswered);
        }
    }

    /// <summary>
    /// Reports the sum of the world's level high scores to that world's leaderboard.
    /// </summary>
    public void UpdateLeaderboardListing(int worldIndex) {
        // A world with no leaderboard entry reports nothing.
        if (worldIndex >= worldLeaderboards.Count) {
            return;
        }

        // For example, levels with high scores 1200, 800 and 0 report 2000.
        long score = 0;
        List<GameManager.Level> levels = GameManager.Instance.worlds[worldIndex].levels;
        for (int i = 0; i < levels.Count; i++) {
            score += levels[i].highScore;
        }

        PlayGamesPlatform.Instance.ReportScore(score, worldLeaderboards[worldIndex], OnAnswered);
    }

    public void BonusLevelUnlocked() {
        UpdateAchievementProgress(bonusLevelAchievement, true);
    }

    // Animation event at the end of the achievement banner.
    public void BannerShown() {
        // Reset so the next unlock can switch the flag on again.
        achievementBanner.SetBool("active", false);
    }

    void OnAnswered(bool success) {
    }
    #endregion
}
