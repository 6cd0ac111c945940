// DarkTonic MasterAudio stand-in (plain stand-in, no audio): keeps the volumes and playlist state, prints sounds.

using UnityEngine;

namespace DarkTonic.MasterAudio {
    public class MasterAudio {
        public static float MasterVolumeLevel { get; set; } = 1f;
        public static bool PlaylistsMuted { get; private set; }
        public static string LastSoundPlayed { get; private set; }
        public static string CurrentPlaylistName { get; private set; }
        public static float PlaylistMasterVolume { get; private set; } = 1f;

        public static void MuteAllPlaylists() {
            PlaylistsMuted = true;
        }

        public static void UnmuteAllPlaylists() {
            PlaylistsMuted = false;
        }

        public static void PlaySound(string sType) {
            LastSoundPlayed = sType;
            Debug.Log("MasterAudio: sound " + sType);
        }

        /// <summary>The new playlist starts at full volume.</summary>
        public static void ChangePlaylistByName(string playlistName) {
            CurrentPlaylistName = playlistName;
            PlaylistMasterVolume = 1f;
            Debug.Log("MasterAudio: playlist " + playlistName);
        }

        /// <summary>The volume is set at once; there is no fade.</summary>
        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) {
            PlaylistMasterVolume = targetVolume;
            Debug.Log("MasterAudio: playlists at volume " + targetVolume);
        }
    }
}
