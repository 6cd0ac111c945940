/*
 * Keeps the game's saved player state and world and level progress in one MonoBehaviour that other
 * code reaches through Instance. Awake loads settings, purchases and session counters through ES2
 * tags, and each property setter writes its value back at once. Start names every world and level,
 * reads each saved world and level record, and recomputes the star and medal totals. Gameplay
 * reports results through LevelCompleted, which raises stars, scores and medals, unlocks the next
 * level or a world, reports analytics and game-service progress, then saves. Most lookups match
 * currentWorldID and currentLevelID against the worlds list, so both strings must be set before
 * any current-level query. For non-premium players an unlock can carry a wait timestamp, which
 * IsLevelTimeUnlocked checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Prime31;
using DarkTonic.MasterAudio;

/// <summary>
/// Awake assigns Instance without checking for an earlier one, so whichever copy wakes last becomes
/// the instance every other class reaches.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// The build's own version. Awake compares it with the stored currentGameVersion, so a value of
    /// 1.2 here against a stored 1.1 runs GameWasUpdated once and then stores 1.2.
    /// </summary>
    public float versionNumber = 1.1f;

    /// <summary>
    /// This flag and the next two live only in memory and are not written through ES2, unlike the
    /// saving properties that follow.
    /// </summary>
    private bool m_worldUnlocked;
    public bool worldUnlocked {
        get { return m_worldUnlocked; }
        set { m_worldUnlocked = value; }
    }

    /// <summary>
    /// CheckLeaderboardScores sets this to true after it rescales the stored high scores.
    /// </summary>
    private bool m_uploadAllScores;
    public bool uploadAllScores {
        get { return m_uploadAllScores; }
        set { m_uploadAllScores = value; }
    }

    private int m_bonusLevelClickedMedalsNeeded;
    public int bonusLevelClickedMedalsNeeded {
        get { return m_bonusLevelClickedMedalsNeeded; }
        set { m_bonusLevelClickedMedalsNeeded = value; }
    }

    /// <summary>
    /// From here on, setters save each new value under its ES2 tag as soon as it is assigned.
    /// Awake's loading assignments therefore write the loaded value straight back to storage.
    /// </summary>
    private int m_lastPlayedWorld;
    public int lastPlayedWorld {
        get {return m_lastPlayedWorld;}
        set {
            m_lastPlayedWorld = value;
            ES2.Save(m_lastPlayedWorld, "settings?tag=lastPlayedWorld");
        }
    }

    private float m_currentGameVersion;
    public float currentGameVersion {
        get {return m_currentGameVersion;}
        set {
            m_currentGameVersion = value;
            ES2.Save(m_currentGameVersion, "settings?tag=currentGameVersion");
        }
    }

    /// <summary>
    /// Sound on or off works through MasterAudio's master volume, set to full (1) or silent (0),
    /// and the choice is also saved as soundActive.
    /// </summary>
    private bool m_gameAudio;
    public bool gameAudio {
        get { return m_gameAudio; }
        set {
            m_gameAudio = value;
            ES2.Save(m_gameAudio, "settings?tag=soundActive");

            if(value) {
                MasterAudio.MasterVolumeLevel = 1f;
            } else {
                MasterAudio.MasterVolumeLevel = 0f;
            }
        }
    }

    /// <summary>
    /// Music is switched by muting or unmuting every playlist, so it is independent of the master
    /// volume that gameAudio controls.
    /// </summary>
    private bool m_gameMusic;
    public bool gameMusic {
        get { return m_gameMusic; }
        set {
            m_gameMusic = value;
            ES2.Save(m_gameMusic, "settings?tag=musicActive");

            if(value) {
                MasterAudio.UnmuteAllPlaylists();
            } else {
                MasterAudio.MuteAllPlaylists();
            }
        }
    }

    private bool m_allWorldUnlockPurchased;
    public bool allWorldUnlockPurchased {
        get { return m_allWorldUnlockPurchased; }
        set {
            m_allWorldUnlockPurchased = value;
            ES2.Save(m_allWorldUnlockPurchased, "purchases?tag=allWorldUnlockPurchased");
        }
    }

    /// <summary>
    /// When this is true, or isPaidGame is true, UnlockLevel adds no wait timestamps and
    /// IsLevelTimeUnlocked lets every level through.
    /// </summary>
    private bool m_premiumPurchased;
    public bool premiumPurchased {
        get { return m_premiumPurchased; }
        set {
            m_premiumPurchased = value;
            ES2.Save(m_premiumPurchased, "purchases?tag=premiumPurchased");
        }
    }

    private bool m_payingUser;
    public bool payingUser {
        get {return m_payingUser;}
        set {
            m_payingUser = value;
            ES2.Save(m_payingUser, "purchases?tag=payingUser");
        }
    }

    /// <summary>
    /// The ES2 tag spells the name differently from the property; Awake loads from the same tag, so
    /// the two stay consistent.
    /// </summary>
    private int m_freeSolutionsAccuired;
    public int freeSolutionsAccuired {
        get { return m_freeSolutionsAccuired; }
        set {
            m_freeSolutionsAccuired = value;
            ES2.Save(m_freeSolutionsAccuired, "settings?tag=freeSolutionsAcquired");
        }
    }

    /// <summary>
    /// Counts sessions across every version. versionSessionCount counts only since the last version
    /// change, because GameWasUpdated resets it, and that count gates the rate prompts.
    /// </summary>
    private int m_sessionCount;
    public int sessionCount {
        get { return m_sessionCount; }
        set {
            m_sessionCount = value;
            ES2.Save(m_sessionCount, "settings?tag=sessionCount");
        }
    }

    private int m_versionSessionCount;
    public int versionSessionCount {
        get { return m_versionSessionCount; }
        set {
            m_versionSessionCount = value;
            ES2.Save(m_versionSessionCount, "settings?tag=versionSessionCount");
        }
    }

    /// <summary>
    /// Used as a flag. While it is 0, reaching the eighth restart of a level also triggers a
    /// solution prompt, besides the third restart.
    /// </summary>
    private int m_hasShownHintPrompt;
    public int hasShownHintPrompt {
        get { return m_hasShownHintPrompt; }
        set {
            m_hasShownHintPrompt = value;
            ES2.Save(m_hasShownHintPrompt, "settings?tag=hasShownHintPrompt");
        }
    }
    /// <summary>
    /// Awake sets this to false whatever the inspector holds, and it does so before the purchase
    /// defaults read it.
    /// </summary>
    public bool isPaidGame = true;

    private bool m_hasRatedThisVersion;
    public bool hasRatedThisVersion {
        get { return m_hasRatedThisVersion; }
        set {
            m_hasRatedThisVersion = value;
            ES2.Save(m_hasRatedThisVersion, "settings?tag=hasRatedThisVersion");
        }
    }

    /// <summary>
    /// Saved as the long from ToBinary and read back with FromBinary. ShouldShowRateOnLevelComplete
    /// waits until UtcNow has passed this moment.
    /// </summary>
    private DateTime m_rateTime;
    public DateTime rateTime {
        get { return m_rateTime; }
        set {
            m_rateTime = value;
            ES2.Save(m_rateTime.ToBinary(), "settings?tag=rateTime");
        }
    }

    /// <summary>
    /// x is the lowest world index and y the lowest level index at which UnlockLevel may show the
    /// rate prompt. With (1, 4) that means the fifth level or later of the second world or later.
    /// </summary>
    public Vector2 showRatePopupAtLevel = new Vector2(1f, 4f);

    // Telling us which level we're currently doing, and which state
    private string m_currentWorldID;
    public string currentWorldID {
        get {return m_currentWorldID;}
        set {m_currentWorldID = value;}
    }

    private string m_currentLevelID;
    public string currentLevelID {
        get {return m_currentLevelID;}
        set {m_currentLevelID = value;}
    }

    // Gotta be a cleaner way of doing this, but this is what we have to work with for now...
    private string m_unlockTimeLevelID;
    /// <summary>
    /// Names the level whose wait timer GetCurrentUnlockTime and UpdateCurrentUnlockTime read and
    /// shift. It is kept apart from currentLevelID, so the timer of a level other than the one
    /// being played can be shown.
    /// </summary>
    public string unlockTimeLevelID {
        get {return m_unlockTimeLevelID;}
        set {m_unlockTimeLevelID = value;}
    }

    private string m_nextLevelID;
    /// <summary>
    /// GetNextLevel fills this with the following level's ID or with "LASTLEVEL". It keeps its old
    /// value when the current level is not found.
    /// </summary>
    public string nextLevelID {
        get {return m_nextLevelID;}
        set {m_nextLevelID = value;}
    }

    /// <summary>
    /// Each assignment re-checks whether the player has restarted often enough to be offered a
    /// solution. The count is stored before any early exit, so it always holds the assigned value.
    /// </summary>
    private int m_currentLevelRestarts;
    public int currentLevelRestarts {
        get { return m_currentLevelRestarts; }
        set {
            m_currentLevelRestarts = value;

            int levelIndex  = Instance.GetCurrentLevelIndex();
            int worldIndex  = Instance.GetCurrentWorldIndex();
            // Only exact counts trigger, so the prompt appears once on the way up. For example 3
            // triggers; 8 triggers only while hasShownHintPrompt is 0; 4 through 7 never do.
            bool restartLimitReached = (m_currentLevelRestarts == 3 || (m_currentLevelRestarts == 8 && hasShownHintPrompt == 0));

            // The first three levels of the first world never prompt. CurrentLevelHasSolution also
            // reports these same levels as having no solution.
            if(levelIndex < 3 && worldIndex == 0) {
                return;
            }

            int starsCollected = Instance.worlds[worldIndex].levels[levelIndex].collectedStars;

            // The first qualifying restart without any free solution taken offers the free one.
            // Once one has been taken, it offers purchase instead, but only when no other popup is
            // open. A level already at 3 stars gets neither.
            if(restartLimitReached && freeSolutionsAccuired == 0 && starsCollected < 3) {
                UIManager.Instance.PopIn("FreeSolution");
            } else if(restartLimitReached && starsCollected < 3 && !UIManager.Instance.popupActive) {
                UIManager.Instance.PopIn("BuySolutionsPrompt");
            }
        }
    }


    // Our representation of the worlds
    public List<World> worlds = new List<World>();

    // The background manager will, if any exist, setup the main menu
    // We keep it between scene changes, and remeber to set it to null when in the game
    private BackgroundManager m_backgroundManager;

    /// <summary>
    /// Only a main-menu scene sets this. It has to be cleared on entering gameplay, because
    /// inMainMenu is derived from whether it is null.
    /// </summary>
    public BackgroundManager backgroundManager {
        get {return m_backgroundManager;}
        set {m_backgroundManager = value;}
    }

    private bool m_inMainMenu;
    /// <summary>
    /// The getter recomputes the flag from backgroundManager on every read, so a value set through
    /// the setter lasts only until the next read.
    /// </summary>
    public bool inMainMenu {
        get {
            if(m_backgroundManager == null) {
                inMainMenu = false;
            } else {
                inMainMenu = true;
            }

            return m_inMainMenu;
        }
        set {m_inMainMenu = value;}
    }

    #region Medals
    /// <summary>
    /// Describes one level's medal. Each boolean marks whether its paired number is part of the
    /// goal. Only hasMedal decides whether the level counts toward the medal totals.
    /// </summary>
    [System.Serializable]
    public class Medal {
        public bool hasMedal;

        public bool starsAsGoal;
        public int starGoal;

        public bool timeAsGoal;
        public float timeGoal;

        public bool scoreAsGoal;
        public int scoreGoal;

        public bool useSliders;
        public int sliders;

        public bool useGums;
        public int gums;

        public bool useButtons;
        public int buttons;

        public bool useBalloons;
        public int balloons;
    }
    #endregion

    #region Worlds & Levels
    /// <summary>
    /// The inspector fields describe a world. The hidden fields are filled in Start from the
    /// world's position in the list and from its saved record.
    /// </summary>
    [System.Serializable]
    public class World {
        public string worldName;
        public bool unlocked;
        /// <summary>
        /// Compared against the stars collected across all worlds, not within this world, in both
        /// UpdateStarsCollected and GetLastUnlockedWorld.
        /// </summary>
        public int starsToUnlock;
        public string worldSprite;

        [HideInInspector] public string worldID;
        [HideInInspector] public int worldIndex;
        [HideInInspector] public int totalStars;
        [HideInInspector] public int collectedStars;
        [HideInInspector] public int bonusLevelCount;
        [HideInInspector] public int totalMedals;
        [HideInInspector] public int collectedMedals;

        public List<Level> levels;
    }

    /// <summary>
    /// A non-bonus level whose levelID is left empty gets one generated in Start, while a bonus
    /// level's ID is always overwritten there. medalsNeededToUnlock is compared with the medals
    /// collected across every world.
    /// </summary>
    [System.Serializable]
    public class Level {
        public string levelID;
        public string levelName;
        public bool isBonusLevel;
        public int medalsNeededToUnlock;

        public Medal medal;

        [HideInInspector] public bool unlocked;
        [HideInInspector] public string levelNumber;
        [HideInInspector] public int collectedStars;
        [HideInInspector] public int highScore;
        [HideInInspector] public bool medalCollected;
        [HideInInspector] public bool medalSolutionPurchased;
        [HideInInspector] public bool solution1Purchased;
        [HideInInspector] public bool solution2Purchased;
        [HideInInspector] public bool solution3Purchased;
        /// <summary>
        /// Before it is first set, this holds DateTime's default minimum value, which is earlier
        /// than any current time, so the level counts as past its wait.
        /// </summary>
        [HideInInspector] public DateTime unlockTimeStamp;
    }
    #endregion

    // Our Ingame Managers
    public EndScreenCamera endScreenCamera;
    public Camera backgroundCamera;
    public GameplayManager gameplayManager;

    /// <summary>
    /// Start fixes totalStars at three stars per level. totalStarsCollected is recomputed by
    /// UpdateStarsCollected, and the medal pair works the same way.
    /// </summary>
    int totalStarsCollected;
    int totalStars;

    int totalMedalsCollected;
    int totalMedals;

    // If we are about to adjust the leaderboard scores !!!
    bool verifyLeaderboardScores;

    // Get the SceneManager
    SceneManager sceneManager;

    // Used to check if internet connection is working
    InternetReachabilityVerifier internetReachabilityVerifier;

    #region Init

        /// <summary>
        /// Loads the saved settings and purchases before any Start runs, so other components
        /// reading Instance in their own Start see loaded values. Each assignment also re-saves
        /// through the property setter.
        /// </summary>
        void Awake() {
            Instance = this;

            // Getting the SceneManager
            sceneManager = GameObject.Find("_SceneManager").GetComponent<SceneManager>();

            // Getting the internet reach verifier
            internetReachabilityVerifier = FindObjectOfType<InternetReachabilityVerifier>();

            // Cleanup of memory
            Resources.UnloadUnusedAssets();

            // Because this comes before the purchase loading, a first run defaults
            // premiumPurchased and payingUser to false.
            isPaidGame = false;

            // Loading game settings
            if (ES2.Exists("settings?tag=soundActive")) {
                gameAudio = ES2.Load<bool>("settings?tag=soundActive");
            }
            else {
                gameAudio = true;
            }

            if (ES2.Exists("settings?tag=musicActive")) {
                gameMusic = ES2.Load<bool>("settings?tag=musicActive");
            }
            else {
                gameMusic = true;
            }

            if (ES2.Exists("settings?tag=hasShownHintPrompt")) {
                hasShownHintPrompt = ES2.Load<int>("settings?tag=hasShownHintPrompt");
            }
            else {
                hasShownHintPrompt = 0;
            }

            if (ES2.Exists("settings?tag=lastPlayedWorld")) {
                lastPlayedWorld = ES2.Load<int>("settings?tag=lastPlayedWorld");
            }
            else {
                lastPlayedWorld = 0;
            }

            // Loading purchases
            if (ES2.Exists("purchases?tag=allWorldUnlockPurchased")) {
                allWorldUnlockPurchased = ES2.Load<bool>("purchases?tag=allWorldUnlockPurchased");
            }
            else {
                allWorldUnlockPurchased = false;
            }

            if (ES2.Exists("purchases?tag=premiumPurchased")) {
                premiumPurchased = ES2.Load<bool>("purchases?tag=premiumPurchased");
            }
            else {
                // This default applies only when no purchase has ever been saved. It is saved at
                // once, so later runs read it back instead.
                premiumPurchased = isPaidGame;
            }

            if (ES2.Exists("purchases?tag=payingUser")) {
                payingUser = ES2.Load<bool>("purchases?tag=payingUser");
            } else {
                payingUser = isPaidGame;
            }

            if (ES2.Exists("settings?tag=freeSolutionsAcquired")) {
                freeSolutionsAccuired = ES2.Load<int>("settings?tag=freeSolutionsAcquired");
            }
            else {
                freeSolutionsAccuired = 0;
            }

            // Tracking Sessions and Versions
            if (ES2.Exists("settings?tag=sessionCount")) {
                sessionCount = ES2.Load<int>("settings?tag=sessionCount");
                // The stored count is for finished launches, so this session adds one. A stored 4
                // becomes 5 and is saved immediately.
                sessionCount = sessionCount + 1; // Active session so always 1 higher
            }
            else {
                sessionCount = 1;
            }

            if (ES2.Exists("settings?tag=versionSessionCount")) {
                versionSessionCount = ES2.Load<int>("settings?tag=versionSessionCount");
                // This increment happens before the version check below. On an update,
                // GameWasUpdated then resets the count to 1, so the first session of a new version
                // counts as session 1.
                versionSessionCount = versionSessionCount + 1; // Active session so always 1 higher
            }
            else {
                versionSessionCount = 1;
            }

            if (ES2.Exists("settings?tag=currentGameVersion")) {
                currentGameVersion = ES2.Load<float>("settings?tag=currentGameVersion");

                // The versions are compared as floats. An equal or older stored version leaves the
                // rate state untouched.
                if (versionNumber > currentGameVersion) {
                    GameWasUpdated();
                }
            }
            else {
                currentGameVersion = versionNumber;
            }

            if (ES2.Exists("settings?tag=hasRatedThisVersion")) {
                hasRatedThisVersion = ES2.Load<bool>("settings?tag=hasRatedThisVersion");
            }
            else {
                hasRatedThisVersion = false;
            }

            if (ES2.Exists("settings?tag=rateTime")) {
                rateTime = DateTime.FromBinary(ES2.Load<long>("settings?tag=rateTime"));
            }
            else {
                // On the very first run the rate prompt is held back for 24 hours.
                // ShouldShowRateInMainMenu ignores this time.
                rateTime = DateTime.UtcNow.AddHours(24);
            }

        // Bootstrapping the local Settings
            gameAudio = gameAudio;
            // Assigning each property to itself runs its setter once more, pushing the final state
            // into MasterAudio and saving it again.
            gameMusic = gameMusic;
        }

        /// <summary>
        /// Derives each world's IDs and counts from the inspector list and merges in saved
        /// progress. It runs world by world, so the totals recomputed inside the loop include only
        /// the worlds loaded so far until the last pass.
        /// </summary>
        void Start() {
            // Run through all worlds, adding their corresponding IDs and loading their settings
            for (int i = 0; i < worlds.Count; i++) {
                // The padding gives "World_01" through "World_09" for the first nine worlds; the
                // tenth becomes "World_10".
                if (i < 9) {
                    worlds[i].worldID = "World_0" + (i+1);
                }
                else {
                     worlds[i].worldID = "World_" + (i+1);
                }

                worlds[i].worldIndex = i;
                // Every level, bonus levels included, adds three possible stars to both the world
                // total and the game total.
                worlds[i].totalStars = worlds[i].levels.Count * 3;
                totalStars += worlds[i].totalStars;

                // This uses the inspector's unlocked flag, because LoadWorldInfo replaces it with
                // the saved flag only afterwards. A saved level record read in the loop below also
                // overwrites level 0's flag.
                if(worlds[i].unlocked) {
                    worlds[i].levels[0].unlocked = true;
                }

                // Loading world information
                LoadWorldInfo(i);


                // Run through all levels and add their corresponding IDs
                int levelNum = 0;
                int bonusLevelCount = 0;
                // Each level first reads its saved record, so the unlock and high score checks
                // below see loaded values. Ordinary and bonus levels are numbered in separate
                // sequences.
                for (int j = 0; j < worlds[i].levels.Count; j++) {

                    // Loading level information
                    LoadLevelInfo(i, j);

                    // Bonus levels has seperate Ids, since they are names randomly
                    if(!worlds[i].levels[j].isBonusLevel) {
                        // Only ordinary levels advance this number. A bonus level in between does
                        // not shift the numbering of the levels after it.
                        levelNum++;
                        worlds[i].levels[j].levelNumber = levelNum.ToString();

                        // Only levels with no ID get one generated.
                        if(levelNum < 10 && string.IsNullOrEmpty(worlds[i].levels[j].levelID)) {
                            // Single-digit numbers get a zero prefix, so the third level of the
                            // second world becomes "World2_Level_03".
                            worlds[i].levels[j].levelID = "World" + (i+1) + "_Level_0" + levelNum;
                        }
                        else if(string.IsNullOrEmpty(worlds[i].levels[j].levelID)) {
                            // From the tenth ordinary level on there is no padding, giving for
                            // example "World2_Level_12".
                            worlds[i].levels[j].levelID = "World" + (i+1) + "_Level_" + levelNum;
                        }

                        // This will unlock the whole game, once an earlier level has been beaten
                        if(DebugSettings.Instance.showDebugSettingsButton) {
                            // Only while the debug settings button is shown. A locked level is
                            // unlocked when the level before it, bonus or not, is unlocked and has
                            // a high score above 0. Because levels are handled in order, one
                            // beaten level can unlock only the next one per launch.
                            if(j-1 >= 0 && worlds[i].levels[j-1].unlocked && worlds[i].levels[j-1].highScore > 0 && !worlds[i].levels[j].unlocked && !worlds[i].levels[j].isBonusLevel) {
                                UnlockLevel(i, j);
                            }
                        }
                    }
                    else {
                        // Bonus levels always get a generated ID, replacing any ID set in the
                        // inspector. The first in world 1 becomes "World1_BonusLevel_01".
                        bonusLevelCount++;
                        worlds[i].levels[j].levelNumber = bonusLevelCount.ToString();

                        worlds[i].levels[j].levelID = "World" + (i+1) + "_BonusLevel_0" + bonusLevelCount;
                    }

                    // Collecting Medals
                    if(worlds[i].levels[j].medal.hasMedal)
                        totalMedals++;
                }

                // UpdateMedalsCollected reads worlds[i].bonusLevelCount nowhere; the count is
                // stored for code that displays it.
                worlds[i].bonusLevelCount = bonusLevelCount;

                // Updating stars collected then just doing it on load
                UpdateStarsCollected(i, false);

                // Updating medals collected
                UpdateMedalsCollected();

                // When the flag is set, this runs once per world inside the loop. Each pass
                // rescales every level in every world again.
                if(verifyLeaderboardScores) {
                    CheckLeaderboardScores();
                }
            }
        }

        /// <summary>
        /// Doubles each stored high score of 10000 or less, clamps it to 20000 and saves it, so
        /// 7000 becomes 14000 and 10000 becomes 20000. It then flags all scores for upload.
        /// </summary>
        void CheckLeaderboardScores() {
            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(worlds[i].levels[j].highScore <= 10000) {
                        // We need to fix this, since scores aren't getting reporter as high as expected
                        int updatedScore = worlds[i].levels[j].highScore * 2;

                        worlds[i].levels[j].highScore = Mathf.Clamp(updatedScore, 0, 20000);

                        // Saving score again
                        SaveLevelInfo(i, j);
                    }
                }
            }

            uploadAllScores = true;
        }
    #endregion

    #region App Rate Methods
        /// <summary>
        /// Starts a fresh rating cycle for the new version: the prompt waits another 24 hours, the
        /// version session count restarts, and the rated flag is cleared. Storing versionNumber
        /// last means this runs only once per update.
        /// </summary>
        public void GameWasUpdated() {
            Debug.Log("Game was updated from: "+ currentGameVersion + " to: "+ versionNumber);

            rateTime = DateTime.UtcNow.AddHours(24); // Display rate prompt after 24 hours
            versionSessionCount = 1; // We update it on awake
            hasRatedThisVersion = false; // Reset new version
            currentGameVersion = versionNumber;
    }

        /// <summary>
        /// Only the NetVerified status counts as online. Every other reachability status, including
        /// ones still being checked, returns false.
        /// </summary>
        public bool isConnectionVerified() {
            if(internetReachabilityVerifier.status == InternetReachabilityVerifier.Status.NetVerified) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True from the third session of a version onward until the player rates. Unlike the
        /// level-complete check, it does not wait for rateTime.
        /// </summary>
        public bool ShouldShowRateInMainMenu() {

            // Only display in MainMenuScreen as it is now
            if(!hasRatedThisVersion && versionSessionCount > 2)
                return true;

            return false;
        }

        /// <summary>
        /// Adds the rateTime wait to the main-menu rule. For example, the third session of a
        /// version on its first day still shows nothing.
        /// </summary>
        public bool ShouldShowRateOnLevelComplete() {
            if(!hasRatedThisVersion && versionSessionCount > 2 && DateTime.UtcNow > rateTime)
                return true;

            return false;
        }
    #endregion

    #region Get and Set

        // Level is completed, updating any progress saved. reporting forwards towards other sections of the game
        public void LevelCompleted(int starsCollected, int score, bool medalCollected) {
            // Finds the current world by ID, then the current level within it. When either is not
            // found nothing is saved or reported, though the push setup below still runs.
            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {

                    // Records the world of the last finished level as the world last played, and
                    // saves it through the property.
                    lastPlayedWorld = i;

                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        if(currentLevelID == worlds[i].levels[j].levelID) {

                            // Stars, high score and medal only ever improve. A worse replay leaves
                            // them as they were, and the world totals are recomputed only when
                            // stars rise.
                            if(starsCollected > worlds[i].levels[j].collectedStars) {
                                worlds[i].levels[j].collectedStars = starsCollected;
                                UpdateStarsCollected(i, true);
                            }

                            if(score > worlds[i].levels[j].highScore) {
                                worlds[i].levels[j].highScore = score;
                            }

                            if(medalCollected) {
                                worlds[i].levels[j].medalCollected = true;
                                UpdateMedalsCollected();
                            }

                            // Adding function to unlock next level only, if the nextlevel is not a bonuslevel !
                            if(j < worlds[i].levels.Count-1 && !worlds[i].levels[j+1].isBonusLevel) {
                                // The next level in list order is unlocked unless it is a bonus
                                // level. Bonus levels unlock only through medal counts in
                                // UpdateMedalsCollected, and the world's last level unlocks
                                // nothing.
                                UnlockLevel(i, j + 1);
                            }


                            // Achievements & Leaderboards
                            string levelCompletedEvent = "LevelCompleted";
                            // The solution flags are read through the current-level indices, which
                            // point at this same level because the IDs just matched.
                            var completionData = new Dictionary<string, object>{
                                {"worldIndex", i},
                                {"levelIndex", j},
                                {"solution1Used", Instance.IsCurrentSolutionPurchased(1)},
                                {"solution2Used", Instance.IsCurrentSolutionPurchased(2)},
                                {"solution3Used", Instance.IsCurrentSolutionPurchased(3)},
                            };

                            Analytics.CustomEvent(levelCompletedEvent, completionData);
                            GameServiceManager.Instance.UpdateAchievementProgress();
                            GameServiceManager.Instance.UpdateLeaderboardListing(i);

                            // Save
                            SaveLevelInfo(i, j);

                            // Stops scanning levels after the first match. Saving happens before
                            // this, so a duplicate ID later in the world is never touched.
                            break;
                        }
                    }
                }
            }

            // Push scheduling is refreshed after every completion, because unlocks above may have
            // set new wait timestamps.
            if(PushManager.Instance) {
                PushManager.Instance.SetupLevelPush();
            }
        }

        // All Unlocks, is set by the purchase handler, and used by the levelSelect and WorldSelect to display the level/world unlocked
        // Use Case We tried to buy a world, but got that world for free
        public void UnlockAllWorldsAndLevels() {
            // Passes false, so no world-unlocked popup or analytics event is raised. Every level,
            // bonus levels included, goes through UnlockLevel, which can still show the rate
            // prompt.
            for (int i = 0; i < worlds.Count; i++) {
                UnlockWorld(i, false);

                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    UnlockLevel(i, j);
                }
            }
        }

        // All WorldUnlocked, is set by the purchase handler, and used by the levelSelect and WorldSelect to display a world unlocked
        // Use Case We tried to buy a world, but got that world for free
        public void UnlockAllWorlds() {
            // Each world also gets its first level unlocked, since UnlockWorld always unlocks
            // level 0.
            for (int i = 0; i < worlds.Count; i++) {
                UnlockWorld(i, false);
            }
        }

        /// <summary>
        /// Builds a one-based label. World index 1 with level index 4 gives "2-5". When the world
        /// matches but the level does not, only "2" is returned; with no match it returns an empty
        /// string.
        /// </summary>
        public string GetCurrentLevelID() {
            string levelIDs = string.Empty;

            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {
                    levelIDs += (i+1).ToString();
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            levelIDs = levelIDs + "-" + (j+1).ToString();
                        }
                    }
                }
            }

            return levelIDs;
        }

        /// <summary>
        /// The level ID doubles as the key into Language.Get, so the name shown follows the active
        /// language.
        /// </summary>
        public string GetCurrentLevelName() {
            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            return Language.Get(worlds[i].levels[j].levelID);
                        }
                    }
                }
            }

            // Level was not found
            return "NoNameEntered";
        }

        /// <summary>
        /// Looks only within the current world, using unlockTimeLevelID rather than currentLevelID.
        /// When nothing is found it returns the current time, which reads as no wait.
        /// </summary>
        public DateTime GetCurrentUnlockTime() {
            for (int i = 0; i < worlds.Count; i++) {
                if( currentWorldID == worlds[i].worldID) {
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        if(m_unlockTimeLevelID == worlds[i].levels[j].levelID) {
                            return worlds[i].levels[j].unlockTimeStamp;
                        }
                    }
                }
            }

            return DateTime.UtcNow;
        }

        /// <summary>
        /// Returns false both when the medal is not yet collected and when the current level cannot
        /// be found; only the log tells the two apart.
        /// </summary>
        public bool GetMedalStatus() {
            // Run through all of the worlds
            for (int i = 0; i < worlds.Count; i++) {

                // Find the world
                if(currentWorldID == worlds[i].worldID) {

                    // Run through all of the levels
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        // Find the level
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            // Return medal collected status
                            return worlds[i].levels[j].medalCollected;
                        }
                    }
                }
            }

            Debug.Log("GetMedalStatus: Failed");
            // Couldn't find the world or the level, return false
            return false;
        }

        /// <summary>
        /// Returns the following level's ID only when it is already unlocked. Otherwise it returns
        /// "LASTLEVEL", including at the world's end, so callers treat a locked next level like the
        /// end of the world.
        /// </summary>
        public string GetNextLevel() {
            // Run through all of the worlds
            for (int i = 0; i < worlds.Count; i++) {

                // Find the world
                if(currentWorldID == worlds[i].worldID) {

                    // Run through all of the levels
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        // Find the level
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            // If not the last level of the world
                            if(j < worlds[i].levels.Count-1) {
                                if(worlds[i].levels[j+1].unlocked) {
                                    nextLevelID = worlds[i].levels[j+1].levelID;
                                } else {
                                    nextLevelID = "LASTLEVEL";
                                }
                            } else {
                                nextLevelID = "LASTLEVEL";
                            }
                        }
                    }
                }
            }

            // Return the next levelID
            return nextLevelID;
        }

        /// <summary>
        /// Returns the Medal object held by the level itself, not a copy, so changes made through
        /// it affect the stored goals.
        /// </summary>
        public Medal GetMedalGoals() {
            // Run through all of the worlds
            for (int i = 0; i < worlds.Count; i++) {

                // Find the world
                if(currentWorldID == worlds[i].worldID) {

                    // Run through all of the levels
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        // Find the level
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            // Return the medal
                            return worlds[i].levels[j].medal;
                        }
                    }
                }
            }

            // Couldn't find the world or the level, return null
            Debug.Log("GetMedalGoals: Couldn't find Medal");
            return null;
        }

        // Get all the worlds
        public List<World> GetWorlds() {
            return worlds;
        }

        // Get the current world
        public World GetWorld() {
            // Falls back to the first world when no ID matches. If IDs repeat, the last match
            // wins.
            int selectedIndex = 0;
            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {
                    selectedIndex = i;
                }
            }

            return worlds[selectedIndex];
        }

        // Get a specific world
        public World GetWorld(int worldIndex) {
            // Only the upper bound is checked. Any index at or past the count returns null.
            if(worldIndex < worlds.Count) {
                return worlds[worldIndex];
            }

            return null;
        }

        // Get a specific Level
        public Level GetLevel(string levelID) {
            // Searches every world, so the first level with this ID in list order wins.
            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(levelID == worlds[i].levels[j].levelID) {
                        return worlds[i].levels[j];
                    }
                }
            }

            return null;
        }
        #endregion

    #region SceneChanges

        /// <summary>
        /// Refreshes push scheduling before leaving. The very first level of the game is routed
        /// through the intro loader instead of the normal level loader.
        /// </summary>
        public void LoadLevel() {
            if(PushManager.Instance) {
                PushManager.Instance.SetupLevelPush();
            }

            if(currentLevelID == "World1_Level_01") {
                sceneManager.LoadIntro(currentWorldID, currentLevelID);
            } else {
                sceneManager.LoadLevel(currentWorldID, currentLevelID);
            }
        }

        /// <summary>
        /// Works in two steps. With false it only starts the nextLevel transition through
        /// UIManager. With true it advances currentLevelID via GetNextLevel, which may return
        /// "LASTLEVEL", and passes it to the scene manager.
        /// </summary>
        public void LoadNextLevel(bool transitionComplete) {
            if(transitionComplete) {
                currentLevelID = GetNextLevel();
                sceneManager.LoadNextLevel(currentLevelID);
            } else {
                UIManager.Instance.Transition(TransitionManager.TransitionType.nextLevel, null);
            }
        }

        public void LoadWorldSelect() {
            sceneManager.LoadWorldSelect();
        }

        public void LoadLevelSelect() {
            sceneManager.LoadLevelSelect();
        }
    #endregion

    #region Ingame managers and Values

        /// <summary>
        /// Gameplay scenes hand their own managers in here, and these references replace any held
        /// from an earlier scene.
        /// </summary>
        public void SetupIngameManagers(GameplayManager gameplayManagerRef, Camera backgroundCameraRef, EndScreenCamera endscreenCameraRef) {
            gameplayManager = gameplayManagerRef;
            endScreenCamera = endscreenCameraRef;
            backgroundCamera = backgroundCameraRef;
        }

        public int GetStarsCollected() {
            return totalStarsCollected;
        }

        // Use case is that we change language, and need to fetch it again
        public void ResetStarsCollected() {
            // The value stays 0 until the next UpdateStarsCollected call rebuilds it from the
            // per-world counts.
            totalStarsCollected = 0;
        }

        public int GetMedalsCollected() {
            return totalMedalsCollected;
        }

        /// <summary>
        /// Type 0 is the medal solution and types 1 to 3 are the numbered solutions. Any other type
        /// logs and returns false.
        /// </summary>
        public bool IsCurrentSolutionPurchased(int type) {
            int worldIndex = GetCurrentWorldIndex();
            int levelIndex = GetCurrentLevelIndex();

            if(type == 0) {
                return worlds[worldIndex].levels[levelIndex].medalSolutionPurchased;
            } else if(type == 1) {
                return worlds[worldIndex].levels[levelIndex].solution1Purchased;
            } else if(type == 2) {
                return worlds[worldIndex].levels[levelIndex].solution2Purchased;
            } else if(type == 3) {
                return worlds[worldIndex].levels[levelIndex].solution3Purchased;
            }

            Debug.Log("IsCurrentSolutionPurchased: Wrong solution type");

            return false;
        }

        /// <summary>
        /// Mirrors the restart prompt rule: the first three levels of the first world (indices 0 to
        /// 2) have no solution.
        /// </summary>
        public bool CurrentLevelHasSolution() {
            int worldIndex = GetCurrentWorldIndex();
            int levelIndex = GetCurrentLevelIndex();

            if(worldIndex == 0 && levelIndex <= 2) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// The analytics event is sent before the flag is set, even for an unknown type. Such a
        /// type changes nothing but still saves the level record.
        /// </summary>
        public void PurchaseCurrentSolution(int type) {
            int worldIndex = GetCurrentWorldIndex();
            int levelIndex = GetCurrentLevelIndex();

            // The event name carries the type, so type 2 reports "usedSolution2".
            string solutionPurchasedEvent = "usedSolution" + type;
            var completionData = new Dictionary<string, object>{
                {"worldIndex", worldIndex},
                {"levelIndex", levelIndex}
            };
            Analytics.CustomEvent(solutionPurchasedEvent, completionData);

            if(type == 0) {
                worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = true;
            } else if(type == 1) {
                worlds[worldIndex].levels[levelIndex].solution1Purchased = true;
            } else if(type == 2) {
                worlds[worldIndex].levels[levelIndex].solution2Purchased = true;
            } else if(type == 3) {
                worlds[worldIndex].levels[levelIndex].solution3Purchased = true;
            }

            SaveLevelInfo(worldIndex, levelIndex);
        }

        /// <summary>
        /// Returns 0 when the current level cannot be found, which is the same value as an unplayed
        /// level.
        /// </summary>
        public int GetHighscore() {
            // Run through all of the worlds
            for (int i = 0; i < worlds.Count; i++) {

                // Find the world
                if(currentWorldID == worlds[i].worldID) {

                    // Run through all of the levels
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        // Find the level
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            // Return the highscore
                            return worlds[i].levels[j].highScore;
                        }
                    }
                }

            }

            Debug.Log ("GetHighscore failed");
            return 0;
        }
    #endregion

    #region Worlds and level Index's and Counters

        public int GetTotalStars() {
            return totalStars;
        }

        public int GetTotalMedals() {
            return totalMedals;
        }

        /// <summary>
        /// Returns the highest world index whose star requirement is met, whatever its unlocked
        /// flag. With requirements of 0, 20 and 50 and 30 stars collected, it returns 1.
        /// </summary>
        public int GetLastUnlockedWorld() {
            int lastWorldFound = 0;

            for (int i = 0; i < worlds.Count; i++) {
                if(worlds[i].starsToUnlock <= GetStarsCollected()) {
                    lastWorldFound = i;
                }
            }

            // Return the last world whose star requirement has been reached
            return lastWorldFound;
        }

        /// <summary>
        /// An unknown world ID falls back to 0. Index-based callers such as the solution methods
        /// then act on the first world without any error.
        /// </summary>
        public int GetCurrentWorldIndex() {
            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {
                    return i;
                }
            }

            // Autoset to the first world
            Debug.Log ("GetCurrentWorldIndex failed, couldn't find world");
            return 0;
        }

        /// <summary>
        /// Falls back to index 0 when the world or level is unknown. Combined with the world
        /// fallback, this points at the first level of the first world.
        /// </summary>
        public int GetCurrentLevelIndex() {
            for (int i = 0; i < worlds.Count; i++) {
                if(currentWorldID == worlds[i].worldID) {
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        if(currentLevelID == worlds[i].levels[j].levelID) {
                            return j;
                        }
                    }
                }
            }

            Debug.Log ("GetCurrentLevelIndex failed, couldn't find level");
            return 0;
        }

        /// <summary>
        /// The largest level count of any world, or 0 when there are no worlds.
        /// </summary>
        public int GetMaxLevelsOnWorld() {
            int maxLevels = 0;

            for (int i = 0; i < worlds.Count; i++) {
                if(worlds[i].levels.Count > maxLevels)
                    maxLevels = worlds[i].levels.Count;
            }

            return maxLevels;
        }

        /// <summary>
        /// Matches across all worlds, so the first level with this ID in list order decides the
        /// result.
        /// </summary>
        public bool IsLevelUnlocked(string levelID) {
            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(levelID == worlds[i].levels[j].levelID) {
                        return worlds[i].levels[j].unlocked;
                    }
                }
            }

            Debug.Log("IsLevelUnlocked failed, couldn't find level");
            return false;
        }

        /// <summary>
        /// Premium or paid players never wait. Otherwise the level must be both unlocked and past
        /// its timestamp, and an unknown ID returns false.
        /// </summary>
        public bool IsLevelTimeUnlocked(string levelID) {
            if(premiumPurchased || isPaidGame) {
                return true;
            }

            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(levelID == worlds[i].levels[j].levelID) {
                        // The comparison is strict, so a timestamp equal to the current time still
                        // counts as waiting.
                        if(worlds[i].levels[j].unlocked && worlds[i].levels[j].unlockTimeStamp < DateTime.UtcNow) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the wait by a number of minutes. For example -30 makes the level available 30
        /// minutes sooner. Every level with a matching ID is shifted and saved.
        /// </summary>
        public void UpdateCurrentUnlockTime(float change) {
            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(unlockTimeLevelID == worlds[i].levels[j].levelID) {
                        // AddMinutes accepts fractions, so a change of 0.5 shifts the timestamp by
                        // 30 seconds.
                        worlds[i].levels[j].unlockTimeStamp = worlds[i].levels[j].unlockTimeStamp.AddMinutes(change);
                        SaveLevelInfo(i, j);
                    }
                }
            }

            // Push scheduling is rebuilt because the unlock moment has moved.
            if(PushManager.Instance) {
                PushManager.Instance.SetupLevelPush();
            }
        }

    #endregion

    #region Count collectables
        // Update the stars collected overall
        void UpdateStarsCollected(int worldIndex, bool notifyUnlock) {
            // Recounts the world's stars from its levels rather than adding a difference, so it
            // stays correct however a level's stars changed.
            int newCollectedStars = 0;

            for (int i = 0; i < worlds[worldIndex].levels.Count; i++) {
                newCollectedStars += worlds[worldIndex].levels[i].collectedStars;
            }

            worlds[worldIndex].collectedStars = newCollectedStars;

            // Count total
            totalStarsCollected = 0;
            // The grand total is rebuilt from every world's stored count, so worlds not touched
            // here still contribute.
            for (int i = 0; i < worlds.Count; i++) {
                totalStarsCollected += worlds[i].collectedStars;
            }

            // Unlock any unlockedworlds
            if(worldIndex < worlds.Count && notifyUnlock) {
                // The search starts at the world just played and unlocks at most one world per
                // call, the first locked one whose requirement is met. Locked worlds earlier in
                // the list are not considered here.
                for (int i = worldIndex; i < worlds.Count; i++) {
                    if(!worlds[i].unlocked && worlds[i].starsToUnlock <= totalStarsCollected) {
                        UnlockWorld(i, notifyUnlock);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the medal totals for each world and for the game, then unlocks every bonus
        /// level in an unlocked world whose requirement is met by the game-wide medal count.
        /// </summary>
        void UpdateMedalsCollected() {
            // Loop through all medals
            int newCollectedMedals = 0;
            for (int i = 0; i < worlds.Count; i++) {
                // Into each world
                int worldMedalsCollected = 0;
                int worldTotalMedals = 0;
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    if(worlds[i].levels[j].medalCollected) {
                        newCollectedMedals     += 1;
                        worldMedalsCollected   += 1;
                    }

                    if(worlds[i].levels[j].medal.hasMedal) {
                        worldTotalMedals +=1;
                    }

                    // These totals are rewritten after every level, so the final values after the
                    // inner loop are the world's full counts.
                    worlds[i].collectedMedals   = worldMedalsCollected;
                    worlds[i].totalMedals       = worldTotalMedals;
                }
            }

            // Update into Count
            totalMedalsCollected = newCollectedMedals;

            // Unlocking bonus levels in unlocked worlds once enough medals are collected
            for (int i = 0; i < worlds.Count; i++) {
                if(worlds[i].unlocked) {
                    for (int j = 0; j < worlds[i].levels.Count; j++) {
                        Level levelToUnlock = worlds[i].levels[j];
                        // Each newly unlocked bonus level also reports to GameServiceManager, when
                        // one exists, before it is unlocked and saved.
                        if(levelToUnlock.isBonusLevel && !levelToUnlock.unlocked && newCollectedMedals >= levelToUnlock.medalsNeededToUnlock) {
                            if(GameServiceManager.Instance) {
                                GameServiceManager.Instance.BonusLevelUnlocked();
                            }

                            UnlockLevel(i, j);
                        }
                    }
                }
            }
        }
    #endregion

    #region Unlock methods
        /// <summary>
        /// Also unlocks the world's first level and saves the world record. Only when notifyUnlock
        /// is true does the player see a popup and an analytics event.
        /// </summary>
        public void UnlockWorld(int worldIndex, bool notifyUnlock) {
            worlds[worldIndex].unlocked = true;
            UnlockLevel(worldIndex, 0);

            // Save everything
            SaveWorldInfo(worldIndex);

            if(notifyUnlock) {
                UIManager.Instance.PopIn("WorldUnlocked");

                string worldUnlockEvent = "worldUnlocked";
                var completionData = new Dictionary<string, object>{
                    {"worldIndex", worldIndex},
                };

                Analytics.CustomEvent(worldUnlockEvent, completionData);
            }
        }

        /// <summary>
        /// Marks a level unlocked and saves it. Re-unlocking an already unlocked level keeps its
        /// existing wait timestamp.
        /// </summary>
        void UnlockLevel(int worldIndex, int levelIndex) {
            bool wasUnlocked = worlds[worldIndex].levels[levelIndex].unlocked;
            worlds[worldIndex].levels[levelIndex].unlocked = true;

            // If we should even add timestamps is checked in the IsLevelTimeUnlocked function, based on the paid etc. variables
            DateTime levelUnlockStamp = DateTime.UtcNow;
            // The first world never waits. Elsewhere, a non-premium player unlocking a level for
            // the first time gets a timestamp pushed forward by the AdManager wait minutes for
            // that world and level.
            if(worldIndex > 0 && !premiumPurchased && !isPaidGame && !wasUnlocked) {
                float unlockTimeModifier = AdManager.Instance.GetWaitTime(worlds[worldIndex].worldID, worlds[worldIndex].levels[levelIndex].levelID);
                levelUnlockStamp = levelUnlockStamp.AddMinutes(unlockTimeModifier);

                worlds[worldIndex].levels[levelIndex].unlockTimeStamp = levelUnlockStamp;
            }

            SaveLevelInfo(worldIndex, levelIndex);

            // If we should display the rating prompt
            if(worldIndex >= showRatePopupAtLevel.x && levelIndex >= showRatePopupAtLevel.y && ShouldShowRateOnLevelComplete()) {
                // Any unlock at or past the showRatePopupAtLevel thresholds can open the prompt,
                // provided the rate rules in ShouldShowRateOnLevelComplete agree.
                UIManager.Instance.PopIn("RateMyGame");
            }
        }
    #endregion

    #region Loading and Saving

        /// <summary>
        /// Each level is stored under its own tag built from its indices, for example "world0_3"
        /// for the fourth level of the first world. The tag follows list positions, not level IDs.
        /// </summary>
        void SaveLevelInfo(int worldIndex, int levelIndex) {
            string levelTag = "world" + worldIndex + "_" + levelIndex;
            using (ES2Writer writer = ES2Writer.Create(levelTag)) {
                writer.Write(worlds[worldIndex].levels[levelIndex].collectedStars, "collectedStars");
                writer.Write(worlds[worldIndex].levels[levelIndex].highScore, "highScore");
                writer.Write(worlds[worldIndex].levels[levelIndex].medalCollected, "medalCollected");
                writer.Write(worlds[worldIndex].levels[levelIndex].unlocked, "unlocked");
                writer.Write(worlds[worldIndex].levels[levelIndex].medalSolutionPurchased, "medalSolutionPurchased");
                writer.Write(worlds[worldIndex].levels[levelIndex].solution1Purchased, "solution1Purchased");
                writer.Write(worlds[worldIndex].levels[levelIndex].solution2Purchased, "solution2Purchased");
                writer.Write(worlds[worldIndex].levels[levelIndex].solution3Purchased, "solution3Purchased");

                // The timestamp is stored as the long from ToBinary so that FromBinary in
                // LoadLevelInfo restores both its value and its kind.
                writer.Write(worlds[worldIndex].levels[levelIndex].unlockTimeStamp.ToBinary(), "unlockTimeStamp");
                writer.Save(false);
            }
        }

        /// <summary>
        /// Only the star count and the unlocked flag are saved per world. The other world totals
        /// are recomputed in Start.
        /// </summary>
        void SaveWorldInfo(int worldIndex) {
            string worldTag = "world" + worldIndex;
            using (ES2Writer writer = ES2Writer.Create(worldTag)) {
                writer.Write(worlds[worldIndex].collectedStars, "collectedStars");
                writer.Write(worlds[worldIndex].unlocked, "unlocked");
                writer.Save(false);
            }
        }

        /// <summary>
        /// Reads back the fields SaveLevelInfo wrote, by the same names. Without a saved record,
        /// the inspector values and Start's defaults stay as they are.
        /// </summary>
        void LoadLevelInfo(int worldIndex, int levelIndex) {
            string levelTag = "world" + worldIndex + "_" + levelIndex;
            if (ES2.Exists(levelTag)) {
                using (ES2Reader reader = ES2Reader.Create(levelTag)) {
                    worlds[worldIndex].levels[levelIndex].collectedStars    = reader.Read<int>("collectedStars");
                    worlds[worldIndex].levels[levelIndex].highScore         = reader.Read<int>("highScore");
                    worlds[worldIndex].levels[levelIndex].medalCollected    = reader.Read<bool>("medalCollected");
                    worlds[worldIndex].levels[levelIndex].unlocked          = reader.Read<bool>("unlocked");
                    worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = reader.Read<bool>("medalSolutionPurchased");
                    worlds[worldIndex].levels[levelIndex].solution1Purchased = reader.Read<bool>("solution1Purchased");
                    worlds[worldIndex].levels[levelIndex].solution2Purchased = reader.Read<bool>("solution2Purchased");
                    worlds[worldIndex].levels[levelIndex].solution3Purchased = reader.Read<bool>("solution3Purchased");
                    worlds[worldIndex].levels[levelIndex].unlockTimeStamp   = DateTime.FromBinary(reader.Read<long>("unlockTimeStamp"));
                }
            }
        }

        /// <summary>
        /// Uses the "world" + index tag that SaveWorldInfo writes. Start calls it before the levels
        /// load and before UpdateStarsCollected recounts the stars.
        /// </summary>
        void LoadWorldInfo(int worldIndex) {
            string worldTag = "world" + worldIndex;
            if (ES2.Exists(worldTag)) {
                using (ES2Reader reader = ES2Reader.Create(worldTag)) {
                    worlds[worldIndex].collectedStars = reader.Read<int>("collectedStars");
                    worlds[worldIndex].unlocked = reader.Read<bool>("unlocked");
                }
            }
        }

        #endregion

}
