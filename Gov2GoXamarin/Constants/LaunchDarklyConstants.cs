/*
 * Holds LaunchDarkly feature-flag keys as lowercase words joined by hyphens, each starting with
 * native.
 */
namespace Gov2GoXamarin.Constants
{
    public class LaunchDarklyConstants
    {
        // Please follow the naming convention for feature toggles naming convention with the comment: "device or type // feature name"
        // Examples:
        //    native-log-out
        //    native-button-functionality
        public const string NativeApi = "native-api";
        /// <summary>
        /// Each key must match the flag's key in LaunchDarkly exactly, since lookups compare this
        /// text.
        /// </summary>
        public const string NativeCacheBustCacheUrlVersion = "native-cache-bust-cache-url-version";
        public const string NativeGoogleFcmPushNotifications = "native-google-fcm-push-notifications";
    }
}
