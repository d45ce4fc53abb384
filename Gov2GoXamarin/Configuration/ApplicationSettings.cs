/*
 * Persists session and device state through the Settings plugin, and the private key parts through
 * secure storage, with each property reading or writing one key on every access instead of caching.
 * Strings default to empty and flags to false when a key has never been written. The repositories
 * and request builder read the token, e-mail and user agent here, and ClearUserSettings resets the
 * per-user subset when the account changes.
 */
using System;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Gov2GoXamarin.Configuration
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// Resolved on each access, so the plugin's current instance is used every time.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// A plain public field rather than a stored setting, so changes to it are not persisted.
        /// </summary>
        public static string TokenName = "token";
        public static string AppVersion
        {
            get { return AppSettings.GetValueOrDefault("AppVersion", string.Empty); }
            set { AppSettings.AddOrUpdateValue("AppVersion", value); }
        }
        public static string TokenValue
        {
            // Empty means no session: requests go out without Authorization and the indicators
            // query returns null.
            get { return AppSettings.GetValueOrDefault("TokenValue", string.Empty); }
            set { AppSettings.AddOrUpdateValue("TokenValue", value); }
        }
        public static bool IsDeviceRegistered
        {
            // Written by every AddDevice call, and true only after a success status.
            get { return AppSettings.GetValueOrDefault("IsDeviceRegistered", false); }
            set { AppSettings.AddOrUpdateValue("IsDeviceRegistered", value); }
        }
        public static bool IsLoggingIn
        {
            get { return AppSettings.GetValueOrDefault("IsLoggingIn", false); }
            set { AppSettings.AddOrUpdateValue("IsLoggingIn", value); }
        }
        public static string PushNotificationsToken
        {
            get { return AppSettings.GetValueOrDefault("PushNotificationsToken", string.Empty); }
            set { AppSettings.AddOrUpdateValue("PushNotificationsToken", value); }
        }
        public static string UserEmail
        {
            get { return AppSettings.GetValueOrDefault("UserEmail", string.Empty); }
            set { AppSettings.AddOrUpdateValue("UserEmail", value); }
        }
        public static bool UserBiometricsEnabled
        {
            get { return AppSettings.GetValueOrDefault("UserBiometricsEnabled", false); }
            set { AppSettings.AddOrUpdateValue("UserBiometricsEnabled", value); }
        }
        public static string BiometricsEncryptedToken
        {
            get { return AppSettings.GetValueOrDefault("BiometricsEncryptedToken", string.Empty); }
            set { AppSettings.AddOrUpdateValue("BiometricsEncryptedToken", value); }
        }
        public static DateTime SessionSleepDateTime
        {
            // With no stored value the default is the time of the read, so an unset sleep time
            // always reads as now.
            get { return AppSettings.GetValueOrDefault("SessionSleepDateTime", DateTime.Now); }
            set { AppSettings.AddOrUpdateValue("SessionSleepDateTime", value); }
        }
        public static string G2GRedirect
        {
            get { return AppSettings.GetValueOrDefault("G2GRedirect", string.Empty); }
            set { AppSettings.AddOrUpdateValue("G2GRedirect", value); }
        }
        public static string UserAgent
        {
            // A non-empty value replaces the environment's default agent on every request.
            get { return AppSettings.GetValueOrDefault("UserAgent", string.Empty); }
            set { AppSettings.AddOrUpdateValue("UserAgent", value); }
        }

        public static bool CryptoSent
        {
            // Set to true once the public key data has been posted with a success status.
            get { return AppSettings.GetValueOrDefault("CryptoSent", false); }
            set { AppSettings.AddOrUpdateValue("CryptoSent", value); }
        }

        /// <summary>
        /// Each key part is stored as a separate string, and ClearUserSettings resets none of them.
        /// The private parts are kept in the device's secure storage, not in the plain settings.
        /// </summary>
        public static string CryptoKeyModulus
        {
            get { return AppSettings.GetValueOrDefault("CryptoKeyModulus", string.Empty); }
            set { AppSettings.AddOrUpdateValue("CryptoKeyModulus", value); }
        }

        public static string CryptoKeyExponent
        {
            get { return AppSettings.GetValueOrDefault("CryptoKeyExponent", string.Empty); }
            set { AppSettings.AddOrUpdateValue("CryptoKeyExponent", value); }
        }

        public static string CryptoKeyD
        {
            get { return SecureStorage.GetAsync("CryptoKeyD").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyD", value).Wait(); }
        }

        public static string CryptoKeyDP
        {
            get { return SecureStorage.GetAsync("CryptoKeyDP").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyDP", value).Wait(); }
        }

        public static string CryptoKeyDQ
        {
            get { return SecureStorage.GetAsync("CryptoKeyDQ").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyDQ", value).Wait(); }
        }

        public static string CryptoKeyInverseQ
        {
            get { return SecureStorage.GetAsync("CryptoKeyInverseQ").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyInverseQ", value).Wait(); }
        }

        public static string CryptoKeyP
        {
            get { return SecureStorage.GetAsync("CryptoKeyP").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyP", value).Wait(); }
        }

        public static string CryptoKeyQ
        {
            get { return SecureStorage.GetAsync("CryptoKeyQ").Result ?? string.Empty; }
            set { SecureStorage.SetAsync("CryptoKeyQ", value).Wait(); }
        }

        /// <summary>
        /// Resets the token, registration flag, e-mail, crypto-sent flag and biometrics flag; the
        /// encrypted biometrics token, push token, redirect, user agent, session sleep time and key
        /// parts keep their values.
        /// </summary>
        public static void ClearUserSettings()
        {
            TokenValue = string.Empty;
            IsDeviceRegistered = false;
            UserEmail = string.Empty;
            CryptoSent = false;
            UserBiometricsEnabled = false;
        }
    }
}
