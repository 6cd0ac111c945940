/*
 * Relays animation event ID strings from this object to the Character component on its parent
 * transform, which Start looks up once.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterAnimatorEvents : MonoBehaviour {
    #region Variables
    Character character;
    #endregion

    #region Unity Methods
    void Start() {
        character = transform.parent.GetComponent<Character>();
    }
    #endregion

    #region Methods
    public void SendEvent (string eventID) {
        character.AnimationEvent(eventID);
    }
    #endregion
}
