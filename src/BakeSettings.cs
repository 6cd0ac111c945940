/*
 * In Awake, before any Start runs, optionally snaps the object to a stored local position.
 */
using UnityEngine;

public class BakeSettings : MonoBehaviour {
    #region Variables
    public bool setPosition;
    public Vector3 startPosition;
    #endregion

    #region Unity Methods
    void Awake() {
        if (setPosition) {
            transform.localPosition = startPosition;
        }
    }
    #endregion
}
