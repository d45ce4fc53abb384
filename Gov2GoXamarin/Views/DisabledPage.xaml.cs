/*
 * Builds the disabled-account screen from its XAML, hides the navigation bar, and opens a mailto
 * link when the support address is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gov2GoXamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisabledPage : ContentPage
    {
        public DisabledPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Bound by name from the XAML Tapped attribute, so renaming it breaks that wiring.
        /// </summary>
        void SupportEmailTapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("mailto:support@helpdesk.example"));
        }
    }
}
