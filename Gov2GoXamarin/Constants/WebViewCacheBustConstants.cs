/*
 * Holds text for forcing the embedded web page to load fresh content: a version query parameter, a
 * JavaScript reload call, analytics event and key names, and cache directory and item names.
 */
namespace Gov2GoXamarin.Constants
{
    public class WebViewCacheBustConstants
    {
        /// <summary>
        /// The leading question mark starts a query string, so appending this fits only URLs
        /// without one.
        /// </summary>
        public const string CacheBustVersionUrlParameter = "?version=";
        public const string CacheBustJavaScriptReload = "window.location.reload(true)";
        public const string CacheBustJavaScriptReloadEvent = "iOS-WebView-CacheBust-JavaScriptReload";
        public const string CacheBustDeleteCachesLibraryContentEvent = "iOS-WebVew-CacheBust-DeleteCachesLibrary";
        public const string CacheBustAnalyticsEventResultKey = "result";
        public const string CacheBustAnalyticsErrorKey = "error";
        public const string LibraryCacheDirectoryName = "Caches";
        public const string Gov2GoCacheItemDisplayName = "portal.example";
    }
}
