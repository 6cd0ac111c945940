/*
 * Plays restart or next-level animations on this object's Animator and reacts when an animation
 * reports back through Event. Transition stores which GameplayManager to notify. Event then either
 * marks the restart complete on it or asks GameManager to load the next level, and hides the
 * zapped fade overlay in both cases. StartZapp and EndZapp switch that overlay on and off.
 */
using UnityEngine;
using Zappar.Thrust;

public class TransitionManager : MonoBehaviour {
    #region Variables
    public GameObject zappedFade;

    Animator animator;

    GameplayManager gameplayManager;
    #endregion

    #region Properties
    public static TransitionManager Instance { get; private set; }
    #endregion

    #region Enumerators
    public enum TransitionType {
        restart,
        nextLevel
    }
    #endregion

    #region Methods
    void Start() {
        animator = GetComponent<Animator>();

        Instance = this;

        zappedFade.SetActive(false);
    }

    /// <summary>
    /// A null manager falls back to a scene search for _GameplayManager, which throws if no such
    /// object exists.
    /// </summary>
    public void Transition(TransitionType transition, GameplayManager manager) {
        if (manager != null) {
            gameplayManager = manager;
        } else {
            gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
        }
        if (transition == TransitionType.restart) {
            animator.Play("Restart");
        } else if (transition == TransitionType.nextLevel) {
            animator.Play("NextLevel");
        }
    }

    public void StartZapp () {
        zappedFade.SetActive(true);
    }

    public void EndZapp () {
        zappedFade.SetActive(false);
    }

    /// <summary>
    /// A restart event with no stored manager is only logged.
    /// </summary>
    public void Event(TransitionType type) {
        if (type == TransitionType.restart) {
            if (gameplayManager != null) {
                gameplayManager.SetState(GameplayState.restartComplete);
            } else {
                Debug.Log("TransitionManager: Event: gameplayManager was null");
            }
        } else if (type == TransitionType.nextLevel) {
            GameManager.Instance.LoadNextLevel(true);
        }

        zappedFade.SetActive(false);
    }
    #endregion
}
