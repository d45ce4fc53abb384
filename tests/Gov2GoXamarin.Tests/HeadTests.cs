/*
 * Jobs of the Android head: the start on either push path, its callbacks, and the services the
 * system starts.
 */
using System.Collections.Generic;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Firebase.Messaging;
using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Droid;
using Gov2GoXamarin.Droid.Jobs;
using Gov2GoXamarin.Droid.Receivers;
using Plugin.Badge;
using Xunit;

namespace Gov2GoXamarin.Tests
{
    public class HeadTests
    {
        /// <summary>
        /// With Reset's default flags (fcm false) the launch takes the GCM path. It enables the
        /// GcmReceiver component, stores a non-empty token, subscribes to the global topic and
        /// schedules job 1 for BadgeJobService every 3600000 ms, which is one hour.
        /// </summary>
        [Fact]
        public void StartOnGcmRegistersTheTokenAndSchedulesTheBadgeJob()
        {
            var output = Host.Reset();
            var activity = Host.Launch();
            Assert.Contains("Component com.google.android.gms.gcm.GcmReceiver: Enabled", output.ToString());
            Assert.NotEmpty(ApplicationSettings.PushNotificationsToken);
            Assert.Contains("GCM subscribe: /topics/global", output.ToString());
            var scheduler = (JobScheduler)activity.GetSystemService(Context.JobSchedulerService);
            Assert.Contains(scheduler.AllPendingJobs, job => job.Id == 1 && job.Service.Type == typeof(BadgeJobService) && job.IntervalMillis == 3600000);
        }

        /// <summary>
        /// On FCM the GCM receiver is disabled. On Android 13, Reset's default SdkInt, the app asks
        /// for notification permission instead of starting a service, and the channel is checked
        /// only after a result that grants PostNotifications.
        /// </summary>
        [Fact]
        public void StartOnFcmAsksForPermissionAndMakesTheChannelOnAGrant()
        {
            var output = Host.Reset(fcm: true);
            var activity = Host.Launch();
            Assert.Contains("Component com.google.android.gms.gcm.GcmReceiver: Disabled", output.ToString());
            Assert.Contains("Firebase initialized", output.ToString());
            Assert.Contains($"Permission request ({Gov2GoNotificationReceiver.PostNotificationRequestCode})", output.ToString());
            Assert.DoesNotContain("StartService", output.ToString());

            // Empty permission and result arrays stand for a cancelled request, which is logged as
            // cancelled.
            activity.OnRequestPermissionsResult(Gov2GoNotificationReceiver.PostNotificationRequestCode, new string[0], new Permission[0]);
            Assert.Contains("Android Push Notification authorization cancelled", output.ToString());
            activity.OnRequestPermissionsResult(Gov2GoNotificationReceiver.PostNotificationRequestCode, new[] { Android.Manifest.Permission.PostNotifications }, new[] { Permission.Granted });
            Assert.Contains($"Notification channel: {Gov2GoNotificationReceiver.Gov2GoNotificationChannelId}", output.ToString());

            // Below Android 13 no permission is asked for: the channel is made at once.
            output = Host.Reset(fcm: true);
            // This is set after Reset, which puts SdkInt back to Tiramisu, and before Launch,
            // which reads it.
            Build.VERSION.SdkInt = BuildVersionCodes.O;
            Host.Launch();
            Assert.DoesNotContain("Permission request", output.ToString());
            Assert.Contains("Notification channel:", output.ToString());
        }

        /// <summary>
        /// In the first row, GCM with ServiceMissing warns and skips StartService. In the second,
        /// FCM with ServiceMissing shows no warning and Firebase still starts. In the third, FCM
        /// with ServiceInvalid warns and skips Firebase.
        /// </summary>
        [Theory]
        [InlineData(false, Android.Gms.Common.ConnectionResult.ServiceMissing, true)]
        [InlineData(true, Android.Gms.Common.ConnectionResult.ServiceMissing, false)]
        [InlineData(true, Android.Gms.Common.ConnectionResult.ServiceInvalid, true)]
        public void MissingPlayServicesWarnAndSkipPush(bool fcm, int status, bool warned)
        {
            var output = Host.Reset(fcm);
            Android.Gms.Common.GoogleApiAvailability.Instance.Status = status;
            Host.Launch();
            Assert.Equal(warned, output.ToString().Contains("Dialog: Warning!: Google Play Services are not installed."));
            // This ties the warning to the skip: whenever the dialog shows, the push start text
            // must be absent, and the other way round.
            Assert.Equal(!warned, output.ToString().Contains(fcm ? "Firebase initialized" : "StartService"));
        }

        /// <summary>
        /// The callback adds its request code, 7, to calls. Delivering the same result twice must
        /// leave calls at 7, not 14, so the callback runs only for the first delivery.
        /// </summary>
        [Fact]
        public void ActivityResultRunsTheCallbackOnceAndStateSaves()
        {
            Host.Reset();
            var activity = Host.Launch();
            var calls = 0;
            activity.StartActivity(new Intent(), 7, (code, result, data) => calls += code);
            activity.DeliverResult(7, Result.Ok, null);
            activity.DeliverResult(7, Result.Ok, null);
            Assert.Equal(7, calls);

            // No web view is handed to the activity, so the state carries none.
            Host.Launch().Launch(new Intent(), activity.SaveState());
        }

        /// <summary>
        /// On GCM, a message's twi_title is shown on the "primary" channel after "Gov2Go: ". A
        /// token refresh replaces the stored token and clears IsDeviceRegistered.
        /// </summary>
        [Fact]
        public void GcmMessageShowsANotificationAndTokenRefreshRegistersAgain()
        {
            var output = Host.Reset();
            var data = new Bundle();
            data.PutString("twi_title", "Your renewal is due");
            new Gov2GoGcmListenerService().OnMessageReceived("sender", data);
            Assert.Contains("[primary]: Gov2Go: Your renewal is due", output.ToString());

            // This seeds an old token and a registered device, so the refresh has a value to
            // replace and a flag to clear.
            ApplicationSettings.PushNotificationsToken = "old";
            ApplicationSettings.IsDeviceRegistered = true;
            new RegistrationTokenListenerService().OnTokenRefresh();
            Assert.NotEqual("old", ApplicationSettings.PushNotificationsToken);
            Assert.False(ApplicationSettings.IsDeviceRegistered);
        }

        /// <summary>
        /// On FCM a new token is stored exactly as given and registration is cleared. Messages go
        /// to the Gov2Go channel id instead of "primary".
        /// </summary>
        [Fact]
        public void FcmReceiverStoresANewTokenAndShowsMessages()
        {
            var output = Host.Reset(fcm: true);
            ApplicationSettings.IsDeviceRegistered = true;
            var receiver = new Gov2GoNotificationReceiver();
            receiver.OnNewToken("fcm-1");
            Assert.Equal("fcm-1", ApplicationSettings.PushNotificationsToken);
            Assert.False(ApplicationSettings.IsDeviceRegistered);

            receiver.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { { "twi_title", "New message" } }));
            Assert.Contains($"[{Gov2GoNotificationReceiver.Gov2GoNotificationChannelId}]: Gov2Go: New message", output.ToString());
        }

        /// <summary>
        /// The job runs with the token of the neighbour account in portal-data.json, and the badge
        /// must reach 2, that account's indicator total. OnStartJob returns true, which in Android
        /// means the work goes on after the call returns, so the count is polled with Eventually.
        /// </summary>
        [Fact]
        public void BadgeJobShowsTheAccountsIndicatorTotal()
        {
            Host.Reset();
            Host.Launch();
            ApplicationSettings.TokenValue = "token-neighbour";
            Assert.True(new BadgeJobService().OnStartJob(new JobParameters()));
            Host.Eventually(() => CrossBadge.Current.Count == 2);
        }
    }
}
