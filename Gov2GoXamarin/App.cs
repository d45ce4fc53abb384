/*
 * Builds the app's root navigation page and keeps it current across lifecycle events. The
 * constructor creates the shared repository factory and a feature-flag client, then shows a web
 * view page: on the given URL when a stored token or URL exists, otherwise on the front-end URL
 * with GetBustVersion appended. Without a connection an offline page is shown instead. OnSleep
 * stores a UTC time that OnResume uses to rebuild the page after more than 20 minutes away.
 */
using System;
using Xamarin.Forms;
using Gov2GoXamarin.Configuration;
using Plugin.Connectivity;
using Gov2GoXamarin.Repositories;
using Newtonsoft.Json;
using Gov2GoXamarin.Models;
using Plugin.Fingerprint;
using Gov2GoXamarin.Extensions;
using Plugin.DeviceInfo;
using Gov2GoXamarin.Views;
using Plugin.Settings.Abstractions;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using LaunchDarkly.Xamarin;
using LaunchDarkly.Client;
using Gov2GoXamarin.Security;
using Plugin.Badge;

namespace Gov2GoXamarin
{
    public class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Holds the URL returned by email verification on iOS resume; it is cleared as soon as the
        /// page is built.
        /// </summary>
        private string _source;

        public static RepositoryFactory Repositories { get; protected set; }

        /// <summary>
        /// Static, so it survives new App instances; TrySetupLDClient only initializes it while it
        /// is still null.
        /// </summary>
        public static LdClient LdClient { get; protected set; }

        public App(string url)
        {
            Repositories = new RepositoryFactory();

            TrySetupLDClient();
            
            var navBarPage = new NavigationPage().SetBarColorDefaults();

            // A stored token or a non-empty url selects this branch, which opens url as given and
            // resets CryptoSent to false.
            if (!string.IsNullOrEmpty(ApplicationSettings.TokenValue) || !string.IsNullOrEmpty(url))
            {
                navBarPage = new NavigationPage(new CWebViewPage(url)).SetBarColorDefaults();
                ApplicationSettings.CryptoSent = false;
            }
            else
            {
                navBarPage = new NavigationPage(new CWebViewPage(EnvironmentSettings.GetFrontendUrl() + EnvironmentSettings.GetBustVersion())).SetBarColorDefaults();
            }

            // Connectivity is checked once, at construction; when offline the page built above is
            // dropped.
            MainPage = CrossConnectivity.Current.IsConnected ? navBarPage : new NavigationPage(new NoInternetPage()).SetBarColorDefaults();
        }

        private void TrySetupLDClient()
        {
            if (LdClient == null)
            {
                var user = User.Builder("aa0ceb").Anonymous(true).Build();
                // Init waits at most 10 seconds for the client to start.
                LdClient = LdClient.Init(EnvironmentSettings.GetLDKey(), user, TimeSpan.FromSeconds(10));
            }
        }

        protected override void OnStart()
        {
            // One string carries both platform keys, and App Center uses the one for the running
            // platform.
            AppCenter.Start("android=" + EnvironmentSettings.GetAndroidAppCenterKey() + ";ios=" + EnvironmentSettings.GetIOSAppCenterKey(),
                            typeof(Analytics), typeof(Crashes));

            // A null version or model becomes an empty string, so the event holds no null values.
            Analytics.TrackEvent("Device Information", new Dictionary<string, string> {
                { "Device Type", string.Format("{0}", CrossDeviceInfo.Current.Platform) },
                { "Device OS Version", (CrossDeviceInfo.Current.Version) ?? "" },
                { "Device Model", (CrossDeviceInfo.Current.Model) ?? "" }});

            // initialize the keys needed
            Security.Cryptography.SetKeys();

            // clear any badge to start
            Plugin.Badge.CrossBadge.Current.ClearBadge();
        }

        protected override void OnSleep()
        {
            ApplicationSettings.SessionSleepDateTime = DateTime.UtcNow;
        }

        protected override void OnResume()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Only iOS with a pending redirect is handled here; other connected resumes keep
                // MainPage unless the timeout check below applies.
                if (Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(ApplicationSettings.G2GRedirect))
                {
                    _source = Repositories.Accounts.VerifyEmailAddress(ApplicationSettings.G2GRedirect);
                    // Clearing the stored redirect means later resumes do not verify it again.
                    ApplicationSettings.G2GRedirect = string.Empty;
                    MainPage = new NavigationPage(new CWebViewPage(_source)).SetBarColorDefaults();
                    _source = string.Empty;
                }
            }
            else
            {
                // An offline resume shows the offline page, but the timeout check below can still
                // replace it.
                MainPage = new NavigationPage(new NoInternetPage()).SetBarColorDefaults();
            }

            // Runs whether or not the device is connected. Example: sleep at 10:00 UTC and resume
            // at 10:21 gives 21 minutes, so the page is rebuilt; resuming at 10:20 gives exactly
            // 20, which does not pass.
            if ((DateTime.UtcNow - ApplicationSettings.SessionSleepDateTime).TotalMinutes > 20)
            {

                if (string.IsNullOrEmpty(ApplicationSettings.TokenValue))
                {
                    MainPage = new NavigationPage(new CWebViewPage(EnvironmentSettings.GetFrontendUrl() + EnvironmentSettings.GetBustVersion())).SetBarColorDefaults();
                }
                else
                {
                    MainPage = new NavigationPage(new CWebViewPage(_source)).SetBarColorDefaults();
                }
            }
        }
    }
}
