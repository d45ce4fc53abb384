/*
 * Hosts the Xamarin.Forms app in the launcher activity, which also opens for g2g: links and passes
 * the link text to App. Startup installs the splash screen, initializes Essentials and Forms, and
 * loads App. It then switches the legacy GCM receiver on or off according to the
 * native-google-fcm-push-notifications flag, checks Google Play services, registers for pushes and
 * schedules an hourly badge job. With the flag on, the notification permission and channel are set
 * up here, and the permission result comes back through OnRequestPermissionsResult. With the flag
 * off, RegistrationIntentService handles registration. Other code can launch an activity for a
 * result through StartActivity, which hands the result to a one-time callback.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.SplashScreen;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Gov2GoXamarin.Droid.Jobs;
using Gov2GoXamarin.Droid.Receivers;

namespace Gov2GoXamarin.Droid
{
    [Activity(Exported = true,
              Label = "Gov2Go",
              Icon = "@drawable/ic_launcher",
              MainLauncher = true,
              ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "g2g", Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }) ]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        // Saved to and restored from the instance-state bundle only when it is non-null.
        protected Android.Webkit.WebView WebView { get; set; }
        private Android.App.Job.JobScheduler _jobScheduler;
        // Holds a single pending callback for StartActivity; a second call made before a result
        // arrives replaces the first callback.
        private Action<int, Result, Intent> _resultCallback;

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The callback runs for whatever request code arrives and is then cleared, so it fires
            // at most once for each StartActivity call and must check the request code itself.
            if (_resultCallback != null)
            {
                _resultCallback(requestCode, resultCode, data);
                _resultCallback = null;
            }
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // The AndroidX splash screen has to be installed before base.OnCreate.
            SplashScreen.InstallSplashScreen(this);
            base.OnCreate(savedInstanceState);
            // LoadApp sets Application.Current through LoadApplication, and the soft-input setting
            // below reads it, so that setting must come after this call.
            LoadApp(savedInstanceState);
            _jobScheduler = (Android.App.Job.JobScheduler)GetSystemService(JobSchedulerService);
            // Depends on _jobScheduler being assigned on the line above.
            StartIndicatorService();
            // Adjust layout when virtual keyboard appears
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            WebView?.RestoreState(savedInstanceState);
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            WebView?.SaveState(outState);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Every permission result is forwarded to Essentials first, whatever the flag, so that
            // Essentials permission requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // using permission request code for use with the LD feature flag
            if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false) && requestCode == Gov2GoNotificationReceiver.PostNotificationRequestCode)
            {
                // An empty result array means the dialog was dismissed without a choice.
                if (grantResults.Length.Equals(0))
                {
                    // request was cancelled
                    Analytics.TrackEvent("Android Push Notification authorization cancelled");
                }
                else if (grantResults[0].Equals(Android.Content.PM.Permission.Granted) && Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // A grant on API 26 or later creates the high-importance channel that the
                    // receiver posts to.
                    CreateNotificationChannel();
                    Analytics.TrackEvent("Android Push Notification authorization granted");
                }
                else
                {
                    Analytics.TrackEvent("Android Push Notification authorization denied");
                }
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void StartActivity(Intent intent, int requestCode, Action<int, Result, Intent> resultCallback)
        {
            // Stored before the launch so that OnActivityResult finds it when the result comes
            // back.
            _resultCallback = resultCallback;
            StartActivityForResult(intent, requestCode);
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26; earlier releases need none.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(NotificationService);
            // Creating a channel whose id already exists does not add a second one, so this can
            // run on every start.
            notificationManager.CreateNotificationChannel(new NotificationChannel(Gov2GoNotificationReceiver.Gov2GoNotificationChannelId, Gov2GoNotificationReceiver.Gov2GoNotificationChannelName, NotificationImportance.High));
        }

        bool IsGooglePlayServicesInstalled()
        {
            string alertMessage;
            bool googlePlayServicesReady;
            // Success counts as ready. A user-resolvable error counts as ready only when the flag
            // is on, after the user is prompted to fix it. Every other case shows the warning and
            // returns false, which makes LoadApp skip push registration.
            var queryResult = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);


            if (queryResult == Android.Gms.Common.ConnectionResult.Success)
            {
                googlePlayServicesReady = true;
            }
            else if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(queryResult))
            {
                if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
                {
                    //Prompt user to upgrade play services
                    Android.Gms.Common.GoogleApiAvailability.Instance.MakeGooglePlayServicesAvailable(this);
                    googlePlayServicesReady = true;
                }
                else
                {
                    var errorString = Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(queryResult);
                    googlePlayServicesReady = false;
                }
            }
            else
            {
                // This device is not supported by Android Google Play Services
                googlePlayServicesReady = false;                
            }

            if(!googlePlayServicesReady)
            {
                alertMessage = "Google Play Services are not installed. Push Notifications will not be available on this device.";
                new AlertDialog.Builder(this)
                .SetTitle("Warning!")
                .SetMessage(alertMessage)
                .SetPositiveButton("OK", (senderAlert, args) =>
                {
                    // Tapping OK repeats the warning as a short toast after the dialog closes.
                    Toast.MakeText(this, alertMessage, ToastLength.Short).Show();
                })
                .Create()
                .Show();
            }

            return googlePlayServicesReady;
        }

        void LoadApp(Android.OS.Bundle savedInstanceState)
        {

            // Xamarin.Forms initialization
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            if (savedInstanceState is not null)
            {
                WebView?.RestoreState(savedInstanceState);
            }

            // Forms has to be initialized before App is constructed.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Intent.DataString carries the g2g link that opened the activity, or null on a normal
            // launch.
            var app = new App(Intent.DataString);
            LoadApplication(app);

            //Set push notifications component based on feature flag            
            if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
            {
                // With the flag on, the legacy GCM receiver is disabled so GCM messages stop
                // reaching Gov2GoGcmListenerService; with the flag off it is enabled again, so the
                // receiver's state follows the flag on each start.
                ApplicationContext.PackageManager.SetComponentEnabledSetting(
                new Android.Content.ComponentName(ApplicationContext, "com.google.android.gms.gcm.GcmReceiver"),
                Android.Content.PM.ComponentEnabledState.Disabled,
                0);
            }
            else
            {
                ApplicationContext.PackageManager.SetComponentEnabledSetting(
                new Android.Content.ComponentName(ApplicationContext, "com.google.android.gms.gcm.GcmReceiver"),
                Android.Content.PM.ComponentEnabledState.Enabled,
                0);
            }

            if (IsGooglePlayServicesInstalled())
            {
                // will initialize FCM if it hasn't been initiliazed yet and the feature flag is enabled
                if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
                {
                    // Firebase is set up only after Play services pass the check above.
                    Firebase.FirebaseApp.InitializeApp(this);
                }

                RegisterForPushNotifications();
            }
        }

        void RegisterForPushNotifications()
        {
            if (App.LdClient.BoolVariation("native-google-fcm-push-notifications", false))
            {
                // API 33 adds the runtime notification permission, API 26 to 32 only needs the
                // channel, and below API 26 nothing is set up.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    RequestPostNotificationsPermission();
                }
                else if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    CreateNotificationChannel();
                }
            }
            else
            {
                // With the flag off, registration goes through the legacy
                // RegistrationIntentService.
                var intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }
        }

        void RequestPostNotificationsPermission()
        {
            string[] postNotificationsPermission =
            {
                Android.Manifest.Permission.PostNotifications
            };

            // When permission is already granted, no prompt is shown and only the channel is
            // created.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) == Android.Content.PM.Permission.Granted)
            {
                CreateNotificationChannel();
                return;
            }

            // True after the user has denied once without blocking further prompts; an explanation
            // dialog is shown first, and only OK sends the request.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.PostNotifications))
            {
                new AlertDialog.Builder(this)
                    .SetMessage("Gov2Go requires additional permissions to enable push notifications")
                    .SetPositiveButton("OK", (sender, args) =>
                    {
                        ActivityCompat.RequestPermissions(this, postNotificationsPermission, Gov2GoNotificationReceiver.PostNotificationRequestCode);
                    })
                    .SetNegativeButton("No Thanks", (sender, args) =>
                    {
                        Toast.MakeText(this, "Push notifications unavailable - Insufficient permissions", ToastLength.Short).Show();
                    })
                    .Create()
                    .Show();
            }
            else
            {
                // Results from either request path arrive in OnRequestPermissionsResult under
                // PostNotificationRequestCode.
                ActivityCompat.RequestPermissions(this, postNotificationsPermission, Gov2GoNotificationReceiver.PostNotificationRequestCode);
            }
        }

        void StartIndicatorService()
        {
            var javaClass = Java.Lang.Class.FromType(typeof(BadgeJobService));
            var serviceName = new Android.Content.ComponentName(this, javaClass);
            // Job id 1 runs every 3600000 ms, which is one hour, on any network; scheduling an id
            // that is already scheduled replaces that job, so repeated starts do not stack jobs.
            var jobInfo = new Android.App.Job.JobInfo.Builder(1, serviceName)
                                       .SetPeriodic(3600000)
                                       .SetRequiredNetworkType(Android.App.Job.NetworkType.Any)
                                       .Build();
            int result = _jobScheduler.Schedule(jobInfo);
            // A failure is only logged, and the activity carries on without the badge job.
            if (result == Android.App.Job.JobScheduler.ResultFailure)
                Android.Util.Log.Info("Gov2Go", "Scheduling Indicator Service job failed.");
            else
                Android.Util.Log.Info("Gov2Go", "Scheduling Indicator Service job success.");
        }


    }
}
