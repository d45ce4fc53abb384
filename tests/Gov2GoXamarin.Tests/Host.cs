/*
 * What the tests share: the portal replacement started once, the flags file, the device's
 * settings, a launch of the app the way Android opens it, and the console the stand-ins write to.
 */
using System;
using System.IO;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Droid;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gov2GoXamarin.Tests
{
    static class Host
    {
        /// <summary>
        /// This runs once, on the first use of any Host member. It starts a single portal
        /// replacement at the Urls.resx address for all tests and creates the application before
        /// any activity is launched.
        /// </summary>
        static Host()
        {
            new Portal.PortalServer(Path.Combine(AppContext.BaseDirectory, "portal-data.json")).Start(Portal.PortalServer.Address());
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        }

        public static string FrontendUrl => EnvironmentSettings.GetFrontendUrl();

        /// <summary>Resets the device to a signed-out, connected state with the given flags.</summary>
        public static StringWriter Reset(bool fcm = false, string bustVersion = "Not Set")
        {
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "flags.json"),
                $"{{ \"settings-biometrics\": true, \"native-cache-bust-cache-url-version\": \"{bustVersion}\", \"native-google-fcm-push-notifications\": {fcm.ToString().ToLower()} }}");
            ApplicationSettings.ClearUserSettings();
            // Each test starts with no push token, so a non-empty token after a launch comes from
            // that launch.
            ApplicationSettings.PushNotificationsToken = string.Empty;
            Set("Device.IsConnected", true);
            // The defaults are Android 13 and working Play Services; tests that need otherwise
            // change them after Reset.
            Android.OS.Build.VERSION.SdkInt = Android.OS.BuildVersionCodes.Tiramisu;
            Android.Gms.Common.GoogleApiAvailability.Instance.Status = Android.Gms.Common.ConnectionResult.Success;
            var output = new StringWriter();
            // A fresh writer is used per reset. It is synchronized because the portal replacement
            // logs each request from its listener callback thread while the test reads the text.
            Console.SetOut(TextWriter.Synchronized(output));
            return output;
        }

        /// <summary>
        /// This writes into the shared file-backed settings; the tests steer the device through
        /// keys such as Device.IsConnected and Fingerprint.Touch.
        /// </summary>
        public static void Set<T>(string key, T value) => CrossSettings.Current.AddOrUpdateValue(key, value);

        /// <summary>
        /// A null link gives a normal launch; otherwise the link becomes the intent's DataString.
        /// </summary>
        public static MainActivity Launch(string link = null)
        {
            var activity = new MainActivity();
            activity.Launch(new Intent { DataString = link });
            return activity;
        }

        /// <summary>
        /// The cast assumes the app's MainPage is a NavigationPage and throws if it is not.
        /// </summary>
        public static Page CurrentPage => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;

        public static Gov2GoWebView WebView => CurrentPage.FindByName<Gov2GoWebView>("webView");

        public static string WebViewUrl => (WebView.Source as UrlWebViewSource)?.Url;

        /// <summary>
        /// This acts as if the web view finished loading FrontendUrl plus path, so paths are passed
        /// without a leading slash, as in "dashboard".
        /// </summary>
        public static void Navigate(string path) => WebView.OnNavigated(new CookieNavigationEventArgs { Url = FrontendUrl + path });

        /// <summary>
        /// It polls up to 100 times, 50 ms apart (about 5 seconds), then checks once more. A
        /// condition that turns true during the last sleep still passes.
        /// </summary>
        public static void Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
