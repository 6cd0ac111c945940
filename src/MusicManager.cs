/*
 * Chooses which Master Audio playlist plays by name, through a static Instance set in Awake, and
 * starts the menu playlist in Start.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Switches the Master Audio playlist between menu, ingame and intro music.
/// </summary>
public class MusicManager : MonoBehaviour {
    #region Variables
    public string menuPlaylist = "Menu";
    public string ingamePlaylist = "Ingame";
    public string introPlaylist = "Intro";
    public float fadeTime = 0.5f;
    #endregion

    #region Properties
    public static MusicManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    /// <summary>
    /// Set in Awake so other scripts can use Instance from their own Start; a later MusicManager
    /// replaces it.
    /// </summary>
    void Awake() {
        Instance = this;
    }

    void Start() {
        // Nothing else starts music at launch.
        SwitchToMenu();
    }
    #endregion

    #region Methods
    public void SwitchToMenu() {
        MasterAudio.ChangePlaylistByName(menuPlaylist);
    }

    public void SwitchToIngame() {
        MasterAudio.ChangePlaylistByName(ingamePlaylist);
    }

    public void SwitchToIntro() {
        MasterAudio.ChangePlaylistByName(introPlaylist);
    }

    /// <summary>
    /// Brings every playlist, not only the current one, to silence over fadeTime seconds.
    /// </summary>
    public void FadeOutAll() {
        MasterAudio.FadeAllPlaylistsToVolume(0f, fadeTime);
    }
    #endregion
}
