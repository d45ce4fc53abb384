/*
 * Opens a URL in the platform's in-app browser with a fixed toolbar colour, and does nothing where
 * the share plugin reports no support.
 */
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace Gov2GoXamarin.Plugins
{
    public static class CrossShareHandler
    {
        public static void OpenBrowser(string url)
        {
            if (!CrossShare.IsSupported)
            {
                return;
            }
            
            // The same colour goes to the Chrome toolbar and the Safari bar tint, while Safari
            // controls keep their default tint and reader mode stays off.
            var barColor = new ShareColor { A = 1, R = 11, G = 123, B = 168 };
            var options = new BrowserOptions
            {
                ChromeShowTitle = true,
                ChromeToolbarColor = barColor,
                SafariBarTintColor = barColor,
                SafariControlTintColor = null,
                UseSafariReaderMode = false,
                UseSafariWebViewController = true
            };

            CrossShare.Current.OpenBrowser(url, options);
        }


    }
}
