/*
 * Gives a page the app's shared background colour, parsed once from a hex style value into a
 * static field.
 */
using Xamarin.Forms;

namespace Gov2GoXamarin.Extensions
{
    public static class ContentPageExtensions
    {
        static Color _backgroundColor = Color.FromHex(Gov2GoStyles.BackgroundColor);

        public static void SetBackgroundColor(this ContentPage page)
        { 
            page.BackgroundColor = _backgroundColor;
        }
    }
}
