using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Http;
using Gov2GoXamarin.Models.Accounts;
using Gov2GoXamarin.Providers;

namespace Gov2GoXamarin.Repositories.Accounts
{
    public class AccountsRepository : BaseRepository, IAccountsRepository
    {
        public AccountsRepository(HttpClientService client)
            :base(client)
        {
        }

        public async Task<AccountSettingsResponse> GetSettings()
        {
            HttpServiceRequestMessage message = new HttpServiceRequestMessage(HttpMethod.Get, "/api/v1/accounts/settings");
            HttpServiceResponseMessage<AccountSettingsResponse> response = await _client.SendRequestHandler<AccountSettingsResponse>(message);
            if (response.Response != null && response.Response.IsSuccessStatusCode && response.ContentData?.Data != null)
            {
                // When the account changes and an e-mail was already stored, the previous user's
                // token, registration, biometrics and crypto flags are cleared before the new
                // e-mail is saved; a first sign-in with an empty stored e-mail skips the clear.
                if (ApplicationSettings.UserEmail != response.ContentData.User.Email)
                {
                    if (!string.IsNullOrEmpty(ApplicationSettings.UserEmail))
                    {
                        ApplicationSettings.ClearUserSettings();
                    }
                    
                    ApplicationSettings.UserEmail = response.ContentData.User.Email;
                }
                
                // Updated on every successful read, whether or not the user changed.
                ApplicationSettings.UserBiometricsEnabled = response.ContentData.Data.BiometricsEnabled;
                Analytics.TrackEvent("Successfully retrieved G2G User Account Details.");
            }

            // The deserialized body is returned even for a non-success status, and it is null when
            // sending or parsing failed.
            return response.ContentData;
        }

        public async Task Reactivate(string emailAddress)
        {
            var message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/accounts/reactivationEmail");
            message.SetContent(new { EmailAddress = emailAddress });

            var response = await _client.SendRequestHandler(message);

            if (response != null && response.IsSuccessStatusCode)
            {
                Analytics.TrackEvent("User requested Account Reactivation.");
            }
        }

        public string VerifyEmailAddress(string url)
        {
            var frontEndUrl = EnvironmentSettings.GetFrontendUrl();
            string verifyEmailUrl;

            if (!string.IsNullOrEmpty(url))
            {
                var baseUrl = string.Empty;
                if (url.StartsWith("g2g://"))
                {
                    baseUrl = url.Substring(6);
                    ApplicationSettings.ClearUserSettings();
                }

                if (baseUrl.Contains("app.citizenportal.example"))
                {
                    // The first 35 characters of the scheme-less link are dropped, and the rest is
                    // URL-encoded and appended after token/ on the front-end URL.
                    var uri = WebUtility.UrlEncode(baseUrl.Substring(35));
                    verifyEmailUrl = frontEndUrl + "token/" + uri;
                }
                else
                {
                    verifyEmailUrl = url;
                }
            }
            else
            {
                // With no URL the front-end root is used.
                verifyEmailUrl = frontEndUrl;
            }

            return verifyEmailUrl;
        }

        /// <summary>
        /// isDeactivated only chooses which analytics event is recorded; the token and cookie are
        /// set either way.
        /// </summary>
        private void SetUserDataFromContent(AccountLoginResponse contentData, bool isDeactivated = false)
        {
            ApplicationSettings.TokenValue = contentData.Data.Token;
            
            if (!isDeactivated)
            {
                Analytics.TrackEvent("User login information verified successfully.");
            }
            else
            {
                Analytics.TrackEvent("User login information verified for deactivated account.");
            }
            
            DependencyService.Get<ICookieProvider>().SetUserCookie(contentData.Data.User);
        }
    }
}
