using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The player character; its animation events play sounds.
/// </summary>
public class Character : MonoBehaviour {
    #region Methods
    // The event ID is the Master Audio sound's name.
    public void AnimationEvent(string eventID) {
        MasterAudio.PlaySound(eventID);
    }
    #endregion
}
