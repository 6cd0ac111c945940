using UnityEngine;

/// <summary>
/// Debug switches; with the button shown the options screen offers the debug menu and GameManager
/// unlocks levels whose predecessor has a score.
/// </summary>
public class DebugSettings : MonoBehaviour {
    #region Variables
    public bool showDebugSettingsButton;
    #endregion

    #region Properties
    public static DebugSettings Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion
}
