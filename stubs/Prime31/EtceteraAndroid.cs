// Prime31 Etcetera for Android stand-in (plain stand-in, no device): prints what the device would show and keeps
// the scheduled local notifications.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Prime31 {
    public static class EtceteraAndroid {
        public class Notification {
            public readonly int requestCode;
            public readonly long secondsFromNow;
            public readonly string title;
            public readonly string subtitle;

            internal Notification(int requestCode, long secondsFromNow, string title, string subtitle) {
                this.requestCode = requestCode;
                this.secondsFromNow = secondsFromNow;
                this.title = title;
                this.subtitle = subtitle;
            }
        }

        static List<Notification> notifications = new List<Notification>();
        static int nextRequestCode = 1;

        public static ReadOnlyCollection<Notification> scheduledNotifications {
            get { return notifications.AsReadOnly(); }
        }

        public static void openReviewPageInPlayStore(bool openInBrowser) {
            Debug.Log("EtceteraAndroid: the Play Store review page opened");
        }

        /// <summary>Records the notification and returns its request code.</summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData) {
            Notification notification = new Notification(nextRequestCode++, secondsFromNow, title, subtitle);
            notifications.Add(notification);
            Debug.Log("EtceteraAndroid: notification " + notification.requestCode + " in " + secondsFromNow + " s: " + title + " - " + subtitle);
            return notification.requestCode;
        }

        public static void cancelAllNotifications() {
            notifications.Clear();
            Debug.Log("EtceteraAndroid: all notifications cancelled");
        }
    }
}
