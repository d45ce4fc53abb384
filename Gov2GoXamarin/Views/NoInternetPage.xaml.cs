/*
 * Shows the offline screen, logs an analytics event each time it appears, and on Reload swaps the
 * app's root page for the web view only when the device reports a connection.
 */
using System;

using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Extensions;

using Plugin.Connectivity;

namespace Gov2GoXamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternetPage : ContentPage
    {
        #region Constructors

        public NoInternetPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Page Events

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("No Internet Connection Detected. User Prompted to Check Internet Connection.");

            BackgroundColor = Color.White;

            // Subscribed here and removed in OnDisappearing, so each showing attaches the handler
            // once rather than stacking it.
            ReloadButton.Clicked += ReloadButton_OnClicked;
        }

        protected override void OnDisappearing()
        {
            ReloadButton.Clicked -= ReloadButton_OnClicked;
        }

        #endregion

        #region Event Handlers

        private void ReloadButton_OnClicked(object sender, EventArgs e)
        {
            // While offline, a tap does nothing and the user stays on this page.
            if (!CrossConnectivity.Current.IsConnected)
                return;
            Application.Current.MainPage = new NavigationPage(new CWebViewPage(EnvironmentSettings.GetFrontendUrl() + EnvironmentSettings.GetBustVersion())).SetBarColorDefaults();
        }

        #endregion
    }
}
