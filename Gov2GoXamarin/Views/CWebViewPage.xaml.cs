/*
 * Hosts the portal in a web view and reacts to each navigation to a new frontend URL. It first
 * sends device registration and public-key data until both are recorded. Then it acts by page
 * type: login and logout pages clear cookies, user settings and the badge; signed-in pages copy
 * the token cookie into settings and start background account and device calls;
 * payment-authenticate pages can run a fingerprint check that the server verifies before the page
 * is redirected. The fields loggedIn, _url and previousURL carry state between navigations, and
 * the handlers are attached only while the page is visible.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Providers;
using Microsoft.AppCenter.Analytics;
using Plugin.Badge;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Gov2GoXamarin.Models.Biometrics;
using System.Threading.Tasks;
using Gov2GoXamarin.Extensions;
using Gov2GoXamarin.Integrations;
using Gov2GoXamarin.Models.Accounts;
using Gov2GoXamarin.Models.Devices;
using Gov2GoXamarin.Security;
using EnvironmentSettings = Gov2GoXamarin.Configuration.EnvironmentSettings;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Gov2GoXamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CWebViewPage : ContentPage
    {
        /// <summary>
        /// A new source is created for each fingerprint prompt in AuthenticateAsync, and its token
        /// is what that prompt listens to.
        /// </summary>
        CancellationTokenSource _cancel;
        /// <summary>
        /// Starts true and is set false by a logout or login navigation; only the Home case reads
        /// it, to decide whether to clear user data.
        /// </summary>
        private bool loggedIn = true;

        /// <summary>
        /// Read once per page; it is the substring filter for URLs in OnNavigated and the cookie
        /// URL in SetTokenFromCookie.
        /// </summary>
        private string frontendUrl = EnvironmentSettings.GetFrontendUrl();
        /// <summary>
        /// The last frontend URL handled; SetResultAsync builds the biometric redirect from it and
        /// reloads it if verification fails.
        /// </summary>
        private string _url;
        /// <summary>
        /// Starts empty so the first frontend URL is always handled; the same URL seen twice in a
        /// row runs the switch only once.
        /// </summary>
        private string previousURL = "";

		public CWebViewPage(string url)
		{
				
            InitializeComponent();

#pragma warning disable 612,618
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
#pragma warning restore 612,618

			this.SetBackgroundColor();
			
            Title = "Gov2Go";

			NavigationPage.SetHasNavigationBar(this, false);

			// The start page is whatever VerifyEmailAddress returns for the given url, not the url
			// itself.
			string urlSource = App.Repositories.Accounts.VerifyEmailAddress(url);
			
            // Both Source and SourceURL get the same value, and only when the web view has none
            // yet.
            if(webView.Source == null || webView.SourceURL == null)
            {
				webView.Source = urlSource;
				webView.SourceURL = urlSource;
            }
        }


		protected override void OnAppearing()
		{
			// Subscribing here and unsubscribing in OnDisappearing ignores navigations while the
			// page is hidden and avoids double handlers after it reappears.
			webView.Navigating += OnNavigating;
			webView.Navigated += OnNavigated;
		}

		protected override void OnDisappearing()
		{
			webView.Navigating -= OnNavigating;
			webView.Navigated -= OnNavigated;
		}

		private void OnNavigating(object sender, CookieNavigationEventArgs args)
		{
			
			// On Android only, a URL with both "getgov2go" and "logout-confirmation" marks the
			// user as logged out before the page loads, so a later Home visit clears user data.
			if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
            {	
				if (args.Url.Contains("getgov2go")
					&& args.Url.Contains("logout-confirmation"))
				{
					this.loggedIn = false;
				}
			}
		}


		/// <summary>
		/// As an async void handler it is not awaited by the web view, so later navigations can
		/// begin while its awaits are still pending.
		/// </summary>
		private async void OnNavigated(object sender, CookieNavigationEventArgs args)
		{
			string currentUrl = args.Url;
			// When the event has no URL, the URL of the web view's own source is used instead.
			if (string.IsNullOrEmpty(currentUrl))
			{
				// check webview source if action has no URL
				if (sender is Gov2GoWebView webView)
				{
					if (webView.Source is UrlWebViewSource urlWebViewSource)
					{
						currentUrl = urlWebViewSource.Url;
					}
				}
			}


			if (currentUrl.Contains(frontendUrl))
			{
				_url = currentUrl;

				if (_url != previousURL)
				{
					previousURL = _url;

					// Tried on each new frontend URL until both flags are set;
					// SendDeviceRegistration does nothing without push and auth tokens.
					if (!ApplicationSettings.IsDeviceRegistered || !ApplicationSettings.CryptoSent)
					{
						await SendDeviceRegistration();
					}

					// old slug was "payments/authenticate", now "payments.../#/authenticate"
					switch (Gov2Go.GetMatchedUrl(currentUrl))
					{
						case Gov2GoSiteUrls.Home:
							
							if (!loggedIn)
							{
							    this.CleanApplication();
							}
							break;

						case Gov2GoSiteUrls.LegacyPaymentAuthenticate:
						case Gov2GoSiteUrls.PaymentsAuthenticate:

							// Needs both the user's setting and an available sensor; otherwise the
							// page is left for password entry.
							if (ApplicationSettings.UserBiometricsEnabled && await CrossFingerprint.Current.IsAvailableAsync())
							{
								// prompt for fingerprint authentication, etc
								await FingerprintAuthenticate();
							}

							break;

						// Login and logout-confirmation both clear data and leave loggedIn false,
						// so a following Home visit clears again.
						case Gov2GoSiteUrls.Login:

							loggedIn = false;
							this.CleanApplication();

							break;

						case Gov2GoSiteUrls.LogoutConfirmation:

							this.CleanApplication();
							loggedIn = false;

							break;
						
						case Gov2GoSiteUrls.Dashboard:
						case Gov2GoSiteUrls.MyEvents:
						case Gov2GoSiteUrls.Profile:
						case Gov2GoSiteUrls.Timeline:

							// The token is stored first so the two background tasks can see
							// TokenValue; they are not awaited, so their results and failures
							// never reach this handler.
							this.SetTokenFromCookie();
 							Task.Run<AccountSettingsResponse>(GetUserAccountSettings);
							Task.Run<bool>(this.SendDeviceRegistration);

							break;

					}

				}
			}
		}

		private void SetTokenFromCookie()
		{
			ICookieProvider cookieContainer = DependencyService.Get<ICookieProvider>();
			string tokenValue = cookieContainer.GetCookie(frontendUrl, "token");
			if (!string.IsNullOrEmpty(tokenValue))
			{
				// Surrounding quotes are stripped, so a cookie value "\"abc\"" is stored as abc; a
				// missing or empty cookie leaves the stored token unchanged.
				tokenValue = tokenValue.Replace("\"", "");
				ApplicationSettings.TokenValue = tokenValue;
			}

		}

		private void CleanApplication()
		{
			ICookieProvider cookieContainer = DependencyService.Get<ICookieProvider>();
			cookieContainer.ClearCookies();
			ApplicationSettings.ClearUserSettings();
			CrossBadge.Current.ClearBadge();
		}

		/// <summary>
		/// An unregistered device that has push and auth tokens is added and then sends key data; a
		/// registered device that has not sent key data sends only that. In any other case it
		/// returns true without a request, for example when PushNotificationsToken is empty.
		/// </summary>
		private async Task<bool> SendDeviceRegistration()
		{
			if (!ApplicationSettings.IsDeviceRegistered
				    && !string.IsNullOrEmpty(ApplicationSettings.PushNotificationsToken)
				    && !string.IsNullOrEmpty(ApplicationSettings.TokenValue))
			{
				DeviceAddRequest request = new DeviceAddRequest()
				{
					DeviceIdentifier = ApplicationSettings.PushNotificationsToken,
					DeviceType = CrossDeviceInfo.Current.Platform.ToString()
				};


				await App.Repositories.Devices.AddDevice(request);

				// send crypt info with first login
				return await this.SendCryptoInfo();

			}

			bool deviceRegistrationMatch = ApplicationSettings.IsDeviceRegistered
				&& !string.IsNullOrEmpty(ApplicationSettings.PushNotificationsToken)
				&& !string.IsNullOrEmpty(ApplicationSettings.TokenValue)
				&& !ApplicationSettings.CryptoSent;


			if (deviceRegistrationMatch) 
			{	
				return await this.SendCryptoInfo();
			}
			
			return true;

		}

		/// <summary>
		/// Returns null without a request when there is no token; the caller in OnNavigated
		/// discards the result.
		/// </summary>
		private static async Task<AccountSettingsResponse> GetUserAccountSettings()
		{
			AccountSettingsResponse settings = null;
			if (!string.IsNullOrEmpty(ApplicationSettings.TokenValue))
			{
				settings = await App.Repositories.Accounts.GetSettings();
			}

			return settings;
		}

		private async Task<bool> SendCryptoInfo()
		{
			// Short-circuits to false with no request when the token is empty or key data is
			// already sent.
			return !string.IsNullOrEmpty(ApplicationSettings.TokenValue)
				   && !ApplicationSettings.CryptoSent
				   && await App.Repositories.Biometrics.Authenticate(new BiometricsAuthenticateRequest()
				   {
					   PublicKeyModulus = ApplicationSettings.CryptoKeyModulus,
				       PublicKeyExponent = ApplicationSettings.CryptoKeyExponent,
				       DeviceId = CrossDeviceInfo.Current.Id });
		}

        private async Task<BiometricsResponse> SetEncryptedToken()
		{
			// Asks the server only when token, email and sent key data are all present, else
			// returns null; FingerprintAuthenticate ignores the response.
			if (!string.IsNullOrEmpty(ApplicationSettings.TokenValue)
				&& !string.IsNullOrEmpty(ApplicationSettings.UserEmail)
				&& ApplicationSettings.CryptoSent)
			{
				return await App.Repositories.Biometrics.Get(new BiometricsRequest()
				{
					DeviceId = CrossDeviceInfo.Current.Id,
					CitizenUserEmail = ApplicationSettings.UserEmail
				});
			}

			return null;
		}
        
        async Task FingerprintAuthenticate()
        {
			// The "settings-biometrics" feature flag gates the prompt, and it counts as off when
			// LaunchDarkly cannot supply a value.
			if (App.LdClient.BoolVariation("settings-biometrics", false))
            {
				await SetEncryptedToken();
				await AuthenticateAsync("Please verify your fingerprint.");
			}
		}

        async Task AuthenticateAsync(string reason, string cancel = null, string fallback = null)
        {
            _cancel = new CancellationTokenSource();

            var dialogConfig = new AuthenticationRequestConfiguration(reason)
            {
                CancelTitle = "Cancel"
            };

            var result = await CrossFingerprint.Current.AuthenticateAsync(dialogConfig, _cancel.Token);

            await SetResultAsync(result);
        }

        async Task SetResultAsync(FingerprintAuthenticationResult result)
        {
			// The overlay dims the page while the result is processed, including the server
			// verification call.
			WebViewOverlay.IsVisible = true;
			WebViewOverlayLabel.Text = "Authenticating...";
			WebViewIndicator.IsRunning = true;
			WebViewStack.Opacity = .25;
            
            if(result.Authenticated)
            {
                string redirectUrl = App.Repositories.Biometrics.CreateRedirectUrl(this._url);
                bool biometricAuthenticated = await App.Repositories.Biometrics.Verify(new BiometricsVerifyRequest()
                {
                    DeviceId = CrossDeviceInfo.Current.Id,
                    CitizenUserEmail = ApplicationSettings.UserEmail,
                    DecryptedToken = Cryptography.Decrypt(ApplicationSettings.BiometricsEncryptedToken),
                    RedirectUrl = redirectUrl
				});
                
                // A verified scan loads the redirect URL; a server rejection reloads the
                // authenticate page so the password can be entered.
                if (biometricAuthenticated)
                {
					Analytics.TrackEvent("Fingerprint scan successful to bypass payment password.");

					webView.SourceURL = redirectUrl;
					webView.Source = redirectUrl;
                }
                else
                {
					webView.SourceURL = _url;
					webView.Source = _url;
                }

            }
            else
            {
                // Failure statuses show an alert that is not awaited; fallback and cancel are only
                // tracked, and any status not listed does nothing.
                switch (result.Status)
                {
                    case FingerprintAuthenticationResultStatus.Unknown:
                    case FingerprintAuthenticationResultStatus.Failed:
                    case FingerprintAuthenticationResultStatus.TooManyAttempts:
                    case FingerprintAuthenticationResultStatus.UnknownError:

                        Application.Current.MainPage.DisplayAlert("Fingerprint scan failed.", "Unable to verify Fingerprint. Please enter your password.", "OK");
 
                        // A null ErrorMessage is sent as an empty string.
                        Analytics.TrackEvent("Fingerprint scan failed.", new Dictionary<string, string> { { "Error Reason", result.ErrorMessage ?? "" } });
                        break;
                    case FingerprintAuthenticationResultStatus.FallbackRequested:
                    case FingerprintAuthenticationResultStatus.Canceled:
                        Analytics.TrackEvent("Fingerprint scan canceled.", new Dictionary<string, string> { { "Error Reason", result.ErrorMessage ?? "" } });
                        break;
                }
            }
            
            // set webview overlay back
            WebViewOverlay.IsVisible = false;
			// Reached after both branches, so the overlay is removed whatever the scan result.
			WebViewIndicator.IsRunning = false;
			WebViewStack.Opacity = 1;

        }


	}
}
