using UnityEngine;

/// <summary>
/// The medal shown on the end screen.
/// </summary>
public class EndscreenMedal : MonoBehaviour {
    #region Methods
    public void MoveOut(bool instant) {
        GetComponent<Animator>().Play("MoveOut");
    }
    #endregion
}
