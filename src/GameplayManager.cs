using UnityEngine;
using Zappar.Thrust;

/// <summary>
/// The Gameplay scene's manager: registers the ingame cameras with GameManager and restarts the
/// level once the restart transition has covered the screen.
/// </summary>
public class GameplayManager : MonoBehaviour {
    #region Variables
    public Camera backgroundCamera;
    public EndScreenCamera endScreenCamera;
    #endregion

    #region Unity Methods
    void Start() {
        GameManager.Instance.SetupIngameManagers(this, backgroundCamera, endScreenCamera);
    }
    #endregion

    #region Methods
    public void SetState(GameplayState state) {
        if (state == GameplayState.restartComplete) {
            PoolManager.Instance.ResetAll();
            // The setter offers solutions after enough restarts.
            GameManager.Instance.currentLevelRestarts++;
        }
    }
    #endregion
}
