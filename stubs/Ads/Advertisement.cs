// Unity Ads stand-in (plain stand-in, no ad service): a video is always ready and finishes as soon as it is shown.

using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        /// <summary>Always false: a video ends within Show.</summary>
        public static bool isShowing {
            get { return false; }
        }

        public static bool IsReady(string placementId) {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions) {
            Debug.Log("Advertisement: video " + placementId + " shown");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }

        public static class Banner {
            public static void Hide() {
                Debug.Log("Advertisement: banner hidden");
            }
        }
    }
}
