using UnityEngine;

/// <summary>
/// One animated part of a menu or popup; plays its move state and tells how long it takes.
/// </summary>
public class MenuAnimation : MonoBehaviour {
    #region Variables
    public float moveInTime = 0.3f;
    public float moveOutTime = 0.3f;
    #endregion

    #region Enumerators
    public enum moveState {
        MoveIn,
        MoveOut
    }
    #endregion

    #region Methods
    // The animator states are named after the enum values.
    public float PlayAnimation(moveState state) {
        GetComponent<Animator>().Play(state.ToString());

        if (state == moveState.MoveIn) {
            return moveInTime;
        }
        return moveOutTime;
    }
    #endregion
}
