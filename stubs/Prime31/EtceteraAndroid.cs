// Prime31 Etcetera for Android stand-in (plain stand-in, no device): prints what the device would show and keeps
// the scheduled local notifications.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Prime31 {
    public static class EtceteraAndroid {
        public class Notification {
            public readonly long secondsFromNow;
            public readonly string title;
            public readonly string subtitle;

            internal Notification(long secondsFromNow, string title, string subtitle) {
                this.secondsFromNow = secondsFromNow;
                this.title = title;
                this.subtitle = subtitle;
            }
        }

        static List<Notification> notifications = new List<Notification>();

        public static ReadOnlyCollection<Notification> scheduledNotifications {
            get { return notifications.AsReadOnly(); }
        }

        /// <summary>
        /// openInBrowser is ignored, and only a log line is written. The real call opens the review
        /// page in the Play Store app or in a browser.
        /// </summary>
        public static void openReviewPageInPlayStore(bool openInBrowser) {
            Debug.Log("EtceteraAndroid: the Play Store review page opened");
        }

        /// <summary>Records the notification and returns its request code.</summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData) {
            notifications.Add(new Notification(secondsFromNow, title, subtitle));
            Debug.Log("EtceteraAndroid: notification " + notifications.Count + " in " + secondsFromNow + " s: " + title + " - " + subtitle);
            return notifications.Count;
        }

        public static void cancelAllNotifications() {
            notifications.Clear();
            Debug.Log("EtceteraAndroid: all notifications cancelled");
        }
    }
}
