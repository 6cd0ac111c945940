using UnityEngine;

/// <summary>
/// The end screen's camera with the character.
/// </summary>
public class EndScreenCamera : MonoBehaviour {
    #region Methods
    public void MoveOutCharacter() {
        GetComponent<Animator>().Play("MoveOut");
    }
    #endregion
}
