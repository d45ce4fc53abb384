/*
 * Runs the fingerprint sign-in exchange with the portal and rewrites payment authentication links
 * into direct redirect URLs. Authenticate posts the device's public key data and marks CryptoSent.
 * Get posts device and e-mail and stores the returned encrypted token in settings. Verify posts
 * the decrypted token and succeeds when the reply names a user e-mail. CreateRedirectUrl chooses
 * between the payments link shape and the legacy payment-authenticate shape.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Http;
using Gov2GoXamarin.Models;
using Gov2GoXamarin.Models.Biometrics;

namespace Gov2GoXamarin.Repositories.Biometrics
{
    public class BiometricsRepository : BaseRepository, IBiometricsRepository
    {
        public BiometricsRepository(HttpClientService client) : base(client)
        {
        }

        public async Task<bool> Authenticate(BiometricsAuthenticateRequest request)
        {
            HttpServiceRequestMessage message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/biometrics/authenticate");
            message.SetContent(request);

            HttpResponseMessage response = await _client.SendRequestHandler(message);

            bool cryptoSent = false;
            if (response != null && response.IsSuccessStatusCode)
            {
                await response.Content.ReadAsStringAsync();
                
                cryptoSent = true;
                // Persisted so later launches know the key data already reached the portal;
                // ClearUserSettings resets it.
                ApplicationSettings.CryptoSent = true;
                Analytics.TrackEvent("Cryptography information successful sent to G2G.");
            }

            return cryptoSent;
        }

        public async Task<BiometricsResponse> Get(BiometricsRequest request)
        {
            HttpServiceRequestMessage message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/biometrics/get");
            message.SetContent(request);

            HttpServiceResponseMessage<BiometricsResponse> response = await _client.SendRequestHandler<BiometricsResponse>(message);
            if (response.Response != null && response.Response.IsSuccessStatusCode && response.ContentData?.Data != null)
            {
                // The token is kept in ApplicationSettings.BiometricsEncryptedToken; the method's
                // return value does not carry it.
                ApplicationSettings.BiometricsEncryptedToken = response.ContentData.Data.EncryptedToken;
                Analytics.TrackEvent("Encrypted Token successfully retrieved for fingerprint.");
            }
            
            return null;
        }

        public async Task<bool> Verify(BiometricsVerifyRequest request)
        {
            HttpServiceRequestMessage message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/biometrics/verify");
            message.SetContent(request);

            HttpServiceResponseMessage<BaseResponse> response = await _client.SendRequestHandler<BaseResponse>(message);
            // Success needs both a success status and a non-empty e-mail in the reply's user
            // object.
            if (response.Response != null && response.Response.IsSuccessStatusCode && !string.IsNullOrEmpty(response.ContentData?.User?.Email))
            {
                Analytics.TrackEvent("Decrypted Token successfully sent and verified by G2G.");
                return true;
            }

            return false;
        }

        public string CreateRedirectUrl(string url)
        {
            // Links containing payments/ take the newer rewrite; anything else goes to the legacy
            // rewrite.
            if (url.Contains("payments/"))
            {
                if (url.Contains("methods%2Fselect"))
                {
                    // The digits between select%2F and the next %2F are spliced into the path,
                    // e.g. /payments/authenticate?redirect=%2Fpayments%2Fmethods%2Fselect%2F42%2Fx
                    // becomes /payments/methods/select/42?redirect=/payments/methods/select/42/x
                    // after decoding; with no digits found the group is empty and the path ends in
                    // methods/select/.
                    Match match = Regex.Match(url, "select%2F(\\d+)%2F");
                    return WebUtility.UrlDecode(url.Replace("authenticate", "methods/select/" + match.Groups[1].Value));
                }

                // The authenticate wrapper is cut out and the encoded target decoded, e.g.
                // /payments/authenticate?redirect=%2Fmy-events becomes /my-events.
                return WebUtility.UrlDecode(url.Replace("/payments/authenticate?redirect=", ""));
            }

            return CreateLegacyRedirectUrl(url);
        }

        /// <summary>
        /// Example: /payment-authenticate?redirect=%2Finvoice%3FeventId%3D7%26a%3D1 decodes to
        /// /invoice?eventId=7&amp;a=1, the /invoice/ replace finds nothing, then invoice?eventId=
        /// becomes invoice/ and &amp; becomes ?, giving /invoice/7?a=1.
        /// </summary>
        private static string CreateLegacyRedirectUrl(string url)
        {
            string redirectUrl = WebUtility.UrlDecode(url.Replace("/payment-authenticate?redirect=", ""));
            // Removes the slash in front of an invoice path segment, so /invoice/5 becomes
            // invoice/5.
            redirectUrl = redirectUrl.Replace("/invoice/", "invoice/");

            if (redirectUrl.Contains("invoice?eventId"))
            {
                // Every & in the URL becomes ?, not just the first.
                return redirectUrl.Replace("invoice?eventId=", "invoice/").Replace("&", "?");
            }

            return redirectUrl;
        }
    }
}
