/*
 * Receives legacy GCM push messages, turns each one into a local notification, and keeps the
 * device's GCM registration token current. Every entry point first reads the
 * native-google-fcm-push-notifications flag through App.LdClient, with a default of false. When
 * the flag is on, it returns at once and leaves pushes to the FCM path. A token refresh starts
 * RegistrationIntentService, which fetches a token and stores it in ApplicationSettings. When the
 * token has changed, that service also clears IsDeviceRegistered so registration runs again, and
 * it then subscribes the token to the global topic.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using Android.OS;
using Microsoft.AppCenter.Crashes;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin;

namespace Gov2GoXamarin.Droid
{
    /// <summary>
    /// Exported with the RECEIVE filter so that GCM message broadcasts can be handed to this
    /// service.
    /// </summary>
    [Service(Exported = true), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class Gov2GoGcmListenerService : GcmListenerService
    {
        public override void OnMessageReceived(string from, Bundle data)
        {
            //don't do anything if feature flag is turned on
            if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
            {
                return;
            }

            // The text comes from the twi_title key; if that key is missing, GetString yields null
            // and the notification shows no body text.
            var message = data.GetString("twi_title");
            SendNotification(message);
        }

        void SendNotification(string message)
        {

            // ClearTop closes any activities stacked above an existing MainActivity, so a tap
            // returns to it instead of piling up copies.
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);

            // Every notification shares this tap intent, so it is not one-shot; Immutable is
            // required for PendingIntents from Android 12.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            Notification.Builder builder;
            //START: temporary addition for push notification bug fix and android 8 channel handling
            if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.NMr1)
            {
                // API 26 and later need a channel id on the builder, and the "primary" channel is
                // created below before Notify posts to it; creating an existing channel again does
                // not add a duplicate.
                builder = this.OreoNotification(message, pendingIntent);

                var channel = new NotificationChannel("primary", "default", NotificationImportance.Default);
                channel.LockscreenVisibility = NotificationVisibility.Private;
                notificationManager.CreateNotificationChannel(channel);
            }
            else
            {
                builder = this.Notification(message, pendingIntent);
            }
            //END
            var notificationId = new Java.Util.Random().NextInt(8999) + 1000; //setting it from 1000-9999
            // The id is drawn at random for each message, so each push adds a new entry instead of
            // replacing the last one; NextInt(8999) returns 0 to 8998, so ids run from 1000 to
            // 9998.
            notificationManager.Notify(notificationId, builder.Build());
        }

        // Builder for API 26 and later, bound to the "primary" channel; auto-cancel removes the
        // entry once it is tapped.
        private Notification.Builder OreoNotification(string message, PendingIntent pendingIntent)
        {
            return new Notification.Builder(this, "primary")
                .SetSmallIcon(Resource.Drawable.notify_panel_notification_icon_bg)
                .SetContentTitle("Gov2Go")
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);
        }

        // Builder for releases before API 26, with no channel and a different small icon.
        private Notification.Builder Notification(string message, PendingIntent pendingIntent)
        {
            return new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.g2gGreenCheckmarkLarge)
                .SetContentTitle("Gov2Go")
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);
        }
    }

    [Service(Exported = true), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
    class RegistrationTokenListenerService : InstanceIDListenerService
    {
        // The new token is not fetched here; that blocking work is handed to
        // RegistrationIntentService.
        public override void OnTokenRefresh()
        {
            //don't do anything if feature flag is turned on
            if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
            {
                return;
            }

            var intent = new Intent(this, typeof(RegistrationIntentService));
            StartService(intent);
        }
    }

    [Service(Exported = true)]
    class RegistrationIntentService : IntentService
    {
        /// <summary>
        /// Each name is subscribed as /topics/&lt;name&gt;, so "global" becomes "/topics/global".
        /// </summary>
        static readonly string[] Topics = { "global" };

        public RegistrationIntentService() : base("RegistrationIntentService")
        {
        }

        /// <summary>
        /// IntentService runs this on a worker thread, which keeps the blocking GetToken call off
        /// the UI thread.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                lock (this)
                {
                    var instanceID = InstanceID.GetInstance(this);
                    var senderID = "YOUR_GCM_SENDER_ID";
                    var token = instanceID.GetToken(senderID, GoogleCloudMessaging.InstanceIdScope, null);

                    // Only a changed token resets registration; an unchanged token leaves
                    // IsDeviceRegistered as it was, but the topics are still subscribed again on
                    // every run.
                    if (token != ApplicationSettings.PushNotificationsToken)
                    {
                        ApplicationSettings.PushNotificationsToken = token;
                        ApplicationSettings.IsDeviceRegistered = false; // trigger registration again with new token
                    }

                    SubscribeToTopics(token, Topics);
                }
            }
            catch (Exception ex)
            {
                // Any failure in fetching the token or subscribing is sent to App Center Crashes
                // with this property instead of propagating out of the service.
                Dictionary<string, string> dictionary = new Dictionary<string, string>
                {
                    { "GCM Push Notification Registration", "Failed" }
                };
                Crashes.TrackError(ex, dictionary);
            }
        }

        void SubscribeToTopics(string token, string[] topics)
        {
            foreach (string topic in topics)
            {
                var pubSub = GcmPubSub.GetInstance(this);
                pubSub.Subscribe(token, "/topics/" + topic, null);
            }
        }
    }
}
