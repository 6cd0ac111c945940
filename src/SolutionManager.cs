using UnityEngine;

/// <summary>
/// Shows the loaded level's solution: the steps under "LevelBackground/SolutionSteps" in order,
/// or the path under "LevelBackground/MedalSolution".
/// </summary>
public class SolutionManager : MonoBehaviour {
    #region Variables
    string levelBackgroundName = "LevelBackground";
    string solutionStepsName = "SolutionSteps";
    string medalSolutionName = "MedalSolution";
    #endregion

    #region Properties
    public static SolutionManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion

    #region Methods
    public int GetCurrentLevelsNumberOfSteps() {
        Transform solutionSteps = GetLevelChild(solutionStepsName);
        if (solutionSteps == null) {
            return 0;
        }
        return solutionSteps.childCount;
    }

    /// <summary>
    /// Shows the first steps of the solution, or only the medal solution when medal is true.
    /// </summary>
    public void DrawSolutionCheck(int steps, bool medal) {
        Transform solutionSteps = GetLevelChild(solutionStepsName);
        if (solutionSteps != null) {
            for (int i = 0; i < solutionSteps.childCount; i++) {
                solutionSteps.GetChild(i).gameObject.SetActive(!medal && i < steps);
            }
        }

        Transform medalSolution = GetLevelChild(medalSolutionName);
        if (medalSolution != null) {
            medalSolution.gameObject.SetActive(medal);
        }
    }

    public void Restart() {
        DrawSolutionCheck(0, false);
    }

    // Looked up each time, since the level scene changes; null when no level is loaded.
    Transform GetLevelChild(string childName) {
        GameObject levelBackground = GameObject.Find(levelBackgroundName);
        if (levelBackground == null) {
            return null;
        }
        return levelBackground.transform.FindChild(childName);
    }
    #endregion
}
