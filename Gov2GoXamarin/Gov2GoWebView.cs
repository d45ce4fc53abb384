/*
 * Web view with a bindable two-way SourceURL string and its own Navigated and Navigating events,
 * raised only through OnNavigated and OnNavigating.
 */
using System;
using Xamarin.Forms;

namespace Gov2GoXamarin
{
    public class Gov2GoWebView : WebView
    {
        /// <summary>
        /// Defaults to an empty string; two-way binding sends changes made on the view back to the
        /// source.
        /// </summary>
        public static readonly BindableProperty SourceURLProperty = BindableProperty.Create("SourceURL", typeof(string), typeof(Gov2GoWebView), string.Empty, BindingMode.TwoWay);

        public string SourceURL
        {
            get
            {
                return (string)GetValue(SourceURLProperty);
            }
            set
            {
                SetValue(SourceURLProperty, value);
            }
        }

        /// <summary>
        /// These events hide the base WebView events of the same name.
        /// </summary>
        public event WebViewNavigatedHandler Navigated;

        public event WebViewNavigatingHandler Navigating;

        public virtual void OnNavigated(CookieNavigationEventArgs args)
        {
            var handler = Navigated;
            handler?.Invoke(this, args);
        }

        public virtual void OnNavigating(CookieNavigationEventArgs args)
        {
            var handler = Navigating;
            handler?.Invoke(this, args);
        }
    }

    public class CookieNavigationEventArgs : EventArgs
    {
        public string Url { get; set; }
    }
}
