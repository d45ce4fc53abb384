/*
 * Holds analytics names: one event message for a missing app version and two property keys.
 */
namespace Gov2GoXamarin.Constants
{
    public class AnalyticsConstants
    {
        public const string AppVersionNullOrWhiteSpaceEvent = "AppVersion was null or whitespace";
        public const string LocationProperty = "Location";
        public const string PlatformProperty = "Platform";
    }
}
