/*
 * Builds each API request with the environment's base URL, a user agent and a JSON Accept header.
 * When a session token is stored it also adds a bearer Authorization header. Header values are
 * read from settings at construction, so a token saved later does not reach a message already
 * built. SetContent attaches the camel-cased JSON body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Json;

namespace Gov2GoXamarin.Http
{
    public class HttpServiceRequestMessage : HttpRequestMessage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the base URL is ready for
        /// RequestUri.
        /// </summary>
        private string _apiUrl = EnvironmentSettings.GetApiUrl();

        public HttpServiceRequestMessage(HttpMethod method, string url)
        {
            // url is appended as given, e.g. base + /api/v1/devices.
            RequestUri = new Uri($"{_apiUrl}{url}");
            Method = method;

            var userAgent = !string.IsNullOrEmpty(ApplicationSettings.UserAgent) ? ApplicationSettings.UserAgent : EnvironmentSettings.GetUserAgent();
            // TryAddWithoutValidation skips the typed header parser, so agent strings it would
            // reject are still sent.
            Headers.TryAddWithoutValidation("User-Agent", userAgent);
            Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (!string.IsNullOrEmpty(ApplicationSettings.TokenValue))
            {
                Headers.Authorization = new AuthenticationHeaderValue("Bearer", ApplicationSettings.TokenValue);
            }
        }

        public void SetContent(object request)
        {
            this.Content = new StringContent(JsonHandler.SerializeObject(request), Encoding.UTF8, "application/json");
        }
    }
}
