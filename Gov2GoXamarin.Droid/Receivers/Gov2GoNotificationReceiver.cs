/*
 * Firebase messaging receiver, used while the native-google-fcm-push-notifications flag is on: a
 * new token is stored for the shared app to register, and a message is shown as a notification on
 * the Gov2Go channel that MainActivity creates.
 */
using System;
using Android.App;
using Android.Content;
using Firebase.Messaging;

using Gov2GoXamarin.Configuration;

namespace Gov2GoXamarin.Droid.Receivers
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class Gov2GoNotificationReceiver : FirebaseMessagingService
    {
        public const int PostNotificationRequestCode = 1001;
        public const string Gov2GoNotificationChannelId = "gov2go_notifications";
        public const string Gov2GoNotificationChannelName = "Gov2Go Notifications";

        public override void OnNewToken(string token)
        {
            // As in the GCM registration service, a changed token makes the shared app register
            // the device again.
            if (token != ApplicationSettings.PushNotificationsToken)
            {
                ApplicationSettings.PushNotificationsToken = token;
                ApplicationSettings.IsDeviceRegistered = false;
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            message.Data.TryGetValue("twi_title", out var text);

            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);

            var notification = new Notification.Builder(this, Gov2GoNotificationChannelId)
                .SetSmallIcon(Resource.Drawable.notify_panel_notification_icon_bg)
                .SetContentTitle("Gov2Go")
                .SetContentText(text)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .Build();
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.Notify(new Random().Next(1000, 10000), notification);
        }
    }
}
