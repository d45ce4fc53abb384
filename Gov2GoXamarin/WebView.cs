/*
 * Declares handler signatures for web view navigation events, both carrying cookie-aware event
 * arguments.
 */
using Xamarin.Forms;

namespace Gov2GoXamarin
{
    public delegate void WebViewNavigatedHandler(object sender, CookieNavigationEventArgs args);
    public delegate void WebViewNavigatingHandler(object sender, CookieNavigationEventArgs args);
}
