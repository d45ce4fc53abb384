/*
 * Jobs of the shared code, run through the Android head as it starts them, against the portal
 * replacement.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Webkit;
using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Plugins;
using Gov2GoXamarin.Views;
using Plugin.Badge;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

namespace Gov2GoXamarin.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// This test runs three launches. With bust version 42 the portal URL gains "?version=42".
        /// A g2g verify link opens FrontendUrl + "token/" + the id, with the % of "abc%2F1" escaped
        /// again to give "abc%252F1". Offline, NoInternetPage shows.
        /// </summary>
        [Fact]
        public void StartShowsThePortalTheLinkOrTheOfflinePage()
        {
            Host.Reset(bustVersion: "42");
            Host.Launch();
            Assert.IsType<CWebViewPage>(Host.CurrentPage);
            Assert.Equal(Host.FrontendUrl + "?version=42", Host.WebViewUrl);
            // SourceURL must accept null and read back null.
            Host.WebView.SourceURL = null;
            Assert.Null(Host.WebView.SourceURL);

            // Reset's default bust version "Not Set" adds no version query, as the plain
            // FrontendUrl expected elsewhere shows.
            Host.Reset();
            Host.Launch("g2g://app.citizenportal.example/#/verify/abc%2F1");
            Assert.Equal(Host.FrontendUrl + "token/abc%252F1", Host.WebViewUrl);

            // Only the connection changes here; no Reset comes between this and the launch.
            Host.Set("Device.IsConnected", false);
            Host.Launch();
            Assert.IsType<NoInternetPage>(Host.CurrentPage);
        }

        /// <summary>
        /// The launch starts App Center with Analytics and Crashes and logs the device information.
        /// It clears a badge of 4 to 0 and makes a new key, so the modulus differs from the one
        /// held before the launch.
        /// </summary>
        [Fact]
        public void StartMakesTheKeysAndClearsTheBadge()
        {
            var output = Host.Reset();
            CrossBadge.Current.SetBadge(4);
            var previousModulus = ApplicationSettings.CryptoKeyModulus;
            Host.Launch();
            Assert.Contains("AppCenter.Start: Analytics, Crashes", output.ToString());
            Assert.Contains("Analytics: Device Information {Device Type: Android", output.ToString());
            Assert.Equal(0, CrossBadge.Current.Count);
            Assert.NotEqual(previousModulus, ApplicationSettings.CryptoKeyModulus);
            // CryptoKeyD must be valid, non-empty Base64.
            Assert.NotEmpty(Convert.FromBase64String(ApplicationSettings.CryptoKeyD));
            // The private key parts stay out of the plain settings.
            Assert.NotEqual(ApplicationSettings.CryptoKeyD, CrossSettings.Current.GetValueOrDefault("CryptoKeyD", string.Empty));
        }

        /// <summary>
        /// A pause followed at once by a resume keeps the same MainPage. Moving
        /// SessionSleepDateTime 21 minutes back makes resume build a new page on the plain frontend
        /// URL. The last offline resume ends on NoInternetPage without moving the time back.
        /// </summary>
        [Fact]
        public void ResumeRebuildsThePageOnlyAfterTwentyMinutes()
        {
            Host.Reset();
            var activity = Host.Launch();
            var first = Application.Current.MainPage;
            activity.Pause();
            activity.Resume();
            Assert.Same(first, Application.Current.MainPage);

            activity.Pause();
            // The time is set between Pause and Resume, so Resume sees a value 21 minutes old, one
            // past the twenty in the test's name.
            ApplicationSettings.SessionSleepDateTime = DateTime.UtcNow.AddMinutes(-21);
            activity.Resume();
            Assert.NotSame(first, Application.Current.MainPage);
            Assert.Equal(Host.FrontendUrl, Host.WebViewUrl);

            activity.Pause();
            Host.Set("Device.IsConnected", false);
            activity.Resume();
            Assert.IsType<NoInternetPage>(Host.CurrentPage);
        }

        /// <summary>
        /// The launch starts with a token cookie and push token "push-1". Reaching the dashboard
        /// must store the citizen's e-mail from the portal, send the key and register the device.
        /// Reaching logout-confirmation then empties the token, removes the cookie and clears a
        /// badge of 3.
        /// </summary>
        [Fact]
        public void SignedInPagesRegisterTheDeviceAndLogoutCleansUp()
        {
            Host.Reset();
            ApplicationSettings.PushNotificationsToken = "push-1";
            // The quoted cookie value must come out without quotes, as the token-citizen asserted
            // below shows.
            CookieManager.Instance.SetCookie(Host.FrontendUrl, "token=\"token-citizen\"");
            Host.Launch();

            Host.Navigate("dashboard");
            Host.Eventually(() => ApplicationSettings.UserEmail == "citizen@example.test" && ApplicationSettings.CryptoSent && ApplicationSettings.IsDeviceRegistered);
            // UserBiometricsEnabled comes from the citizen account's biometricsEnabled in the
            // portal data.
            Assert.Equal("token-citizen", ApplicationSettings.TokenValue);
            Assert.True(ApplicationSettings.UserBiometricsEnabled);

            CrossBadge.Current.SetBadge(3);
            Host.Navigate("logout-confirmation");
            Assert.Equal(string.Empty, ApplicationSettings.TokenValue);
            Assert.Null(CookieManager.Instance.GetCookie(Host.FrontendUrl));
            Assert.Equal(0, CrossBadge.Current.Count);
        }

        [Fact]
        public void FingerprintSignsInToThePaymentOrShowsTheAlert()
        {
            var output = Host.Reset();
            ApplicationSettings.PushNotificationsToken = "push-1";
            CookieManager.Instance.SetCookie(Host.FrontendUrl, "token=token-citizen");
            Host.Set("Fingerprint.Available", true);
            Host.Set("Fingerprint.Touch", "Succeeded");
            Host.Launch();
            Host.Navigate("profile");
            Host.Eventually(() => ApplicationSettings.CryptoSent && ApplicationSettings.UserBiometricsEnabled);

            // The redirect decodes to /payments/methods/select/42/x. The app then opens select/42
            // and keeps the whole decoded path as the redirect query.
            Host.Navigate("payments/authenticate?redirect=%2Fpayments%2Fmethods%2Fselect%2F42%2Fx");
            Host.Eventually(() => Host.WebViewUrl == Host.FrontendUrl + "payments/methods/select/42?redirect=/payments/methods/select/42/x");

            Host.Set("Fingerprint.Touch", "Failed");
            Host.Navigate("payment-authenticate?redirect=%2Finvoice%3FeventId%3D7");
            Host.Eventually(() => output.ToString().Contains("Alert: Fingerprint scan failed.: Unable to verify Fingerprint."));
            Assert.Contains("Analytics: Fingerprint scan failed. {Error Reason: Failed}", output.ToString());
        }

        /// <summary>
        /// In the first row, the last segment after select/42 is dropped and the full decoded path
        /// becomes the redirect. "/my-events" passes through decoded. For payment-authenticate,
        /// eventId 7 moves into the path while a=1 stays as a query. A plain "/invoice/5" comes
        /// back without its leading slash.
        /// </summary>
        [Theory]
        [InlineData("/payments/authenticate?redirect=%2Fpayments%2Fmethods%2Fselect%2F42%2Fx", "/payments/methods/select/42?redirect=/payments/methods/select/42/x")]
        [InlineData("/payments/authenticate?redirect=%2Fmy-events", "/my-events")]
        [InlineData("/payment-authenticate?redirect=%2Finvoice%3FeventId%3D7%26a%3D1", "/invoice/7?a=1")]
        [InlineData("/payment-authenticate?redirect=%2Finvoice%2F5", "invoice/5")]
        public void RedirectUrlsFollowBothLinkShapes(string url, string expected)
        {
            Host.Reset();
            Host.Launch();
            Assert.Equal(expected, App.Repositories.Biometrics.CreateRedirectUrl(url));
        }

        /// <summary>
        /// With the device still offline, reload keeps NoInternetPage. Once the connection is back,
        /// the same button opens CWebViewPage at the plain frontend URL.
        /// </summary>
        [Fact]
        public void ReloadOpensThePortalOnceTheConnectionIsBack()
        {
            Host.Reset();
            Host.Set("Device.IsConnected", false);
            Host.Launch();
            var reload = Host.CurrentPage.FindByName<Button>("ReloadButton");
            reload.SendClicked();
            Assert.IsType<NoInternetPage>(Host.CurrentPage);

            Host.Set("Device.IsConnected", true);
            reload.SendClicked();
            Assert.IsType<CWebViewPage>(Host.CurrentPage);
            Assert.Equal(Host.FrontendUrl, Host.WebViewUrl);
        }

        /// <summary>
        /// The last label on DisabledPage carries the support address, and its first gesture
        /// recognizer opens a mailto link. OpenBrowser logs its URL together with the toolbar
        /// colour.
        /// </summary>
        [Fact]
        public void SupportEmailAndBrowserOpenTheirLinks()
        {
            var output = Host.Reset();
            Host.Launch();
            var page = new DisabledPage();
            var email = ((StackLayout)page.Content).Children.OfType<Label>().Last();
            ((TapGestureRecognizer)email.GestureRecognizers[0]).SendTapped(email);
            CrossShareHandler.OpenBrowser("https://example.test/help");
            Assert.Contains("Open: mailto:support@helpdesk.example", output.ToString());
            Assert.Contains("Browser: https://example.test/help (toolbar #0b7ba8)", output.ToString());
        }

        /// <summary>
        /// With no token the indicators come back null; with the citizen's token the total is 6. A
        /// known address logs the reset and reactivation messages, while the create call for an
        /// unknown address, which the portal answers with 404, logs nothing.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task RepositoriesAnswerForTheSignedInAccount()
        {
            var output = Host.Reset();
            Host.Launch();
            Assert.Null(await App.Repositories.Indicators.Get(CancellationToken.None));

            ApplicationSettings.TokenValue = "token-citizen";
            Assert.Equal(6, (await App.Repositories.Indicators.Get(CancellationToken.None)).TotalIndicators);
            await App.Repositories.Password.Forgot("citizen@example.test");
            await App.Repositories.Password.Create("nobody@example.test");
            await App.Repositories.Accounts.Reactivate("neighbour@example.test");
            Assert.Contains("User requested Password Reset.", output.ToString());
            Assert.DoesNotContain("User requested Password Create.", output.ToString());
            Assert.Contains("User requested Account Reactivation.", output.ToString());

            // Another account's settings clear the previous user's session data.
            await App.Repositories.Accounts.GetSettings();
            // CryptoSent is set before the switch, so its reset to false by the other account's
            // settings can be seen.
            ApplicationSettings.CryptoSent = true;
            ApplicationSettings.TokenValue = "token-neighbour";
            await App.Repositories.Accounts.GetSettings();
            Assert.Equal("neighbour@example.test", ApplicationSettings.UserEmail);
            Assert.False(ApplicationSettings.CryptoSent);
            Assert.False(ApplicationSettings.UserBiometricsEnabled);
        }
    }
}
