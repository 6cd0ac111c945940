using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads: the wait free players have before a level of a later world opens, and rewarded
/// videos that shorten it.
/// </summary>
public class AdManager : MonoBehaviour {
    #region Variables
    // Minutes a level of a later world waits for a free player.
    public float waitTime = 30f;
    // Minutes a watched video takes off the wait.
    public float rewardAmount = 30f;
    public string rewardedPlacement = "rewardedVideo";
    #endregion

    #region Enumerators
    public enum RewardedVideoType {
        time
    }
    #endregion

    #region Properties
    public static AdManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The wait in minutes; every level waits the same.
    /// </summary>
    public float GetWaitTime(string worldID, string levelID) {
        return waitTime;
    }

    /// <summary>
    /// The wait in hours of the level the premium popup shows.
    /// </summary>
    public float GetWaitTime() {
        return GetWaitTime(GameManager.Instance.currentWorldID, GameManager.Instance.unlockTimeLevelID) / 60f;
    }

    public float GetRewardAmount() {
        return rewardAmount;
    }

    public bool VideoAvailable() {
        return Advertisement.IsReady(rewardedPlacement);
    }

    public bool ShowingRewardedAd() {
        return Advertisement.isShowing;
    }

    public void PlayVideoAd(RewardedVideoType type) {
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) => {
            // Only a video watched to the end earns the reward.
            if (result == ShowResult.Finished && type == RewardedVideoType.time) {
                GameManager.Instance.UpdateCurrentUnlockTime(-GetRewardAmount());
            }
        };

        Advertisement.Show(rewardedPlacement, options);
    }

    public void HideBanner() {
        Advertisement.Banner.Hide();
    }
    #endregion
}
