/*
 * Gameplay phases for GameplayManager.SetState; restart completion is the only one.
 */
namespace Zappar.Thrust {
    public enum GameplayState {
        restartComplete
    }
}
