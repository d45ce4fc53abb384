/*
 * Applies the app's shared bar background and text colours to a navigation page. It returns the
 * page so the call can be chained, with both colours parsed once from hex style values.
 */
using Xamarin.Forms;

namespace Gov2GoXamarin.Extensions
{
    public static class NavigationPageExtensions
    {
        static Color _barBackgroundColor = Color.FromHex(Gov2GoStyles.BarBackgroundColor);
        static Color _barTextColor = Color.FromHex(Gov2GoStyles.BarTextColor);

        public static NavigationPage SetBarColorDefaults(this NavigationPage page)
        {
            page.BarBackgroundColor = _barBackgroundColor;
            page.BarTextColor = _barTextColor;

            return page;
        }
    }
}
