using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Local notifications telling a free player when a waiting level opens.
/// </summary>
public class PushManager : MonoBehaviour {
    #region Variables
    public string notificationTitle;
    #endregion

    #region Properties
    public static PushManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Replaces the scheduled notifications with one for each unlocked level still waiting.
    /// </summary>
    public void SetupLevelPush() {
        EtceteraAndroid.cancelAllNotifications();

        DateTime now = DateTime.UtcNow;
        List<GameManager.World> worlds = GameManager.Instance.worlds;
        for (int i = 0; i < worlds.Count; i++) {
            for (int j = 0; j < worlds[i].levels.Count; j++) {
                GameManager.Level level = worlds[i].levels[j];
                if (level.unlocked && level.unlockTimeStamp > now) {
                    // Rounded up so the notification never comes before the level opens.
                    long secondsFromNow = (long)Math.Ceiling((level.unlockTimeStamp - now).TotalSeconds);
                    string levelName = Language.Get(level.levelID);
                    EtceteraAndroid.scheduleNotification(secondsFromNow, notificationTitle, levelName, notificationTitle, level.levelID);
                }
            }
        }
    }
    #endregion
}
