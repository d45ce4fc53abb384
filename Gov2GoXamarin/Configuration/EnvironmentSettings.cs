/*
 * Resolves per-environment settings (front-end and API base URLs, App Center keys for each
 * platform, and LaunchDarkly mobile keys), each chosen by a switch on the private Environment
 * property whose default branch serves Production. It also builds a platform-prefixed user agent
 * from the device platform and app version. It also builds a cache-busting query string from a
 * LaunchDarkly flag read through the app's shared client. All members are static, so callers use
 * them without creating an instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LaunchDarkly.Xamarin;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace Gov2GoXamarin.Configuration
{
    public static class EnvironmentSettings
    {
        static readonly Environment environment;

        /// <summary>
        /// Always returns Production, so every switch below takes its default branch; changing this
        /// return value is what selects another environment.
        /// </summary>
        static Environment Environment
        {
            get
            {
                return Environment.Production;
            }
        }

        /// <summary>
        /// Localhost maps to a fixed LAN address rather than a Urls constant, and GetApiUrl does
        /// the same.
        /// </summary>
        public static string GetFrontendUrl()
        {
            switch (Environment)
            {
                case Environment.UAT:
                    return Urls.UAT_APP_URL;
                case Environment.QA:
                    return Urls.QA_APP_URL;
                case Environment.Development:
                    return Urls.DEV_APP_URL;
                case Environment.Localhost:
                    return "http://192.168.1.246:4200";
                default:
                    return Urls.PROD_APP_URL;
            }
        }

        /// <summary>
        /// Reads the flag through the shared LaunchDarkly client, so that client must be
        /// initialized first; the second argument is the fallback returned when the flag cannot be
        /// evaluated.
        /// </summary>
        public static string GetBustVersion()
        {
            var bustString = App.LdClient.StringVariation("native-cache-bust-cache-url-version", "Not Set");
            var bustVersion = "";
            // Ordinal, case-sensitive match: only the exact value "Not Set" yields an empty
            // string, while a flag value of 42 yields "?version=42".
            if (!string.Equals(bustString, "Not Set"))
            {
                bustVersion = $"?version={bustString}";
            }

            return bustVersion;
        }

        public static string GetApiUrl()
        {
            switch (Environment)
            {
                case Environment.UAT:
                    return Urls.UAT_API_URL;
                case Environment.QA:
                    return Urls.QA_API_URL;
                case Environment.Development:
                    return Urls.DEV_API_URL;
                case Environment.Localhost:
                    return "http://192.168.1.246:8008";
                default:
                    return Urls.PROD_API_URL;
            }
        }

        /// <summary>
        /// There is no Localhost case here, so Localhost gets the production key; GetLDKey, by
        /// contrast, has a Localhost case.
        /// </summary>
        public static string GetIOSAppCenterKey()
        {
            switch (Environment)
            {
                case Environment.UAT:
                    return "<IOS_UAT_APPCENTER_KEY>";
                case Environment.QA:
                    return "<IOS_QA_APPCENTER_KEY>";
                case Environment.Development:
                    return "<IOS_DEV_APPCENTER_KEY>";
                default:
                    return "<IOS_PROD_APPCENTER_KEY>";
            }
        }

        /// <summary>
        /// Same mapping as the iOS key, so Localhost also falls through to the production key.
        /// </summary>
        public static string GetAndroidAppCenterKey()
        {
            switch (Environment)
            {
                case Environment.UAT:
                    return "<ANDROID_UAT_APPCENTER_KEY>";
                case Environment.QA:
                    return "<ANDROID_QA_APPCENTER_KEY>";
                case Environment.Development:
                    return "<ANDROID_DEV_APPCENTER_KEY>";
                default:
                    return "<ANDROID_PROD_APPCENTER_KEY>";
            }
        }

        /// <summary>
        /// Joins a platform prefix to the app version: version 3.1 on Android gives
        /// Gov2GoAndroid/3.1, while any platform other than Android or iOS gives just 3.1.
        /// </summary>
        public static string GetUserAgent()
        {
            var platformPart = "";
            switch (CrossDeviceInfo.Current.Platform)
            {
                case Platform.Android:
                    platformPart = "Gov2GoAndroid/";
                    break;
                case Platform.iOS:
                    platformPart = "Gov2GoiOS/";
                    break;
                default:
                    platformPart = string.Empty;
                    break;
            }

            return $"{platformPart}{ApplicationSettings.AppVersion}";
        }

        public static string GetLDKey()
        {
            switch (Environment)
            {
                case Environment.UAT:
                    return "<LAUNCHDARKLY_UAT_MOBILE_KEY>";
                case Environment.QA:
                    return "<LAUNCHDARKLY_QA_MOBILE_KEY>";
                case Environment.Development:
                    return "<LAUNCHDARKLY_DEV_MOBILE_KEY>";
                case Environment.Localhost:
                    return "<LAUNCHDARKLY_LOCAL_MOBILE_KEY>";
                default:
                    return "<LAUNCHDARKLY_PROD_MOBILE_KEY>";
            }
        }
    }
}
