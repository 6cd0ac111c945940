using UnityEngine;

/// <summary>
/// End screen after a level: goes on to the next level, back to the level select after the
/// last one, or offers premium while the next level still waits.
/// </summary>
public class Menu_EndScreen : MonoBehaviour {
    #region Methods
    public void OnClickNext() {
        string nextLevelID = GameManager.Instance.GetNextLevel();

        if (nextLevelID == "LASTLEVEL") {
            GameManager.Instance.LoadLevelSelect();
        } else if (GameManager.Instance.IsLevelTimeUnlocked(nextLevelID)) {
            GameManager.Instance.LoadNextLevel(false);
        } else {
            GameManager.Instance.unlockTimeLevelID = nextLevelID;
            UIManager.Instance.PopIn("GetPremium");
        }
    }
    #endregion
}
