// Google Play Games plug-in stand-in (plain stand-in, no sign-in service): signs in at once, keeps what it is sent
// and prints each call.

using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        static PlayGamesPlatform instance;
        Dictionary<string, double> progress = new Dictionary<string, double>();
        Dictionary<string, long> scores = new Dictionary<string, long>();
        bool authenticated;

        PlayGamesPlatform() {
        }

        public static PlayGamesPlatform Instance {
            get {
                if (instance == null) {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>The last progress sent, by achievement id.</summary>
        public IReadOnlyDictionary<string, double> achievementProgress {
            get { return progress; }
        }

        /// <summary>The last score sent, by leaderboard id.</summary>
        public IReadOnlyDictionary<string, long> scoresByBoard {
            get { return scores; }
        }

        /// <summary>"Achievements" or "Leaderboard", or null before any.</summary>
        public string lastUIShown { get; private set; }

        public bool IsAuthenticated() {
            return authenticated;
        }

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            Debug.Log("PlayGames: signed in");
            // The callback runs before Authenticate returns and always receives true. The real
            // plug-in answers only once its sign-in flow ends, and it can answer false.
            callback?.Invoke(true);
        }

        public void SignOut() {
            authenticated = false;
            Debug.Log("PlayGames: signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            this.progress[achievementID] = progress;
            Debug.Log("PlayGames: achievement " + achievementID + " at " + progress);
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            // A lower score overwrites a higher one here. The Play Games service keeps a player's
            // best score on a leaderboard.
            scores[board] = score;
            Debug.Log("PlayGames: score " + score + " on " + board);
            callback?.Invoke(true);
        }

        public void ShowAchievementsUI() {
            lastUIShown = "Achievements";
            Debug.Log("PlayGames: achievements shown");
        }

        public void ShowLeaderboardUI() {
            lastUIShown = "Leaderboard";
            Debug.Log("PlayGames: leaderboard shown");
        }
    }
}
